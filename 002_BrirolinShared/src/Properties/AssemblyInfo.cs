using System.Runtime.CompilerServices;

// Lets the tests set the internal clocks (EpgService.Time, Event.Time).
[assembly: InternalsVisibleTo("Brirolin.Tests")]
