/*
 * Names the font files used for header and body text; BiggerBody returns null.
 */
using Brirolin.Shared.Interfaces;

namespace Cynotix.Droid
{
    internal class Fonts : IFonts
    {
        public string Header => "encode_light.ttf";
        public string Body => "encode_regular.ttf";
        public string BiggerBody => null;
    }
}
