/*
 * Uses one font file for both header and body text; BiggerBody returns null.
 */
using Brirolin.Shared.Interfaces;

namespace Ralsatix.Droid
{
    internal class Fonts : IFonts
    {
        public string Header => "AmsiProNarw-Regular.otf";
        public string Body => "AmsiProNarw-Regular.otf";
        public string BiggerBody => null;
    }
}
