/*
 * Obsolete set of font names for header, body and bigger body text.
 */
using System;
namespace Brirolin.Shared.Interfaces
{
    [Obsolete]
    public interface IFonts
    {
        string Header { get; }
        string Body { get;  }
        string BiggerBody { get; }
    }
}
