using System.Text.RegularExpressions;

namespace Brirolin.Shared.Utilities
{
    /// <summary>
    /// Normalises a postcode for the Cynotix registration form: upper case, without spaces, and a
    /// full postcode gets its one space back before the inward code ("sw1a1aa" -> "SW1A 1AA").
    /// </summary>
    public class CynotixPostcodeTrim : IPostcodeTrim
    {
        private static readonly Regex FullPostcode = new Regex(@"^([A-Z]{1,2}[0-9][A-Z0-9]?)([0-9][A-Z]{2})$");

        public string Execute(string postcode)
        {
            if (postcode == null)
            {
                return null;
            }

            var compact = Regex.Replace(postcode, @"\s", "").ToUpperInvariant();
            var match = FullPostcode.Match(compact);
            return match.Success ? match.Groups[1].Value + " " + match.Groups[2].Value : compact;
        }
    }
}
