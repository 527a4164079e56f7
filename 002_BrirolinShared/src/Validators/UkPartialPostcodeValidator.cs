using System.Text.RegularExpressions;
using Brirolin.Shared.Interfaces;

namespace Brirolin.Shared.Validators
{
    /// <summary>
    /// Accepts a UK postcode district (outward code, e.g. "SW1A", "M1"), alone or followed by all
    /// or the start of the inward code ("SW1A 1", "sw1a1aa"); case and spaces are ignored.
    /// </summary>
    public class UkPartialPostcodeValidator : IPostcodeValidator
    {
        private static readonly Regex Pattern = new Regex(@"^[A-Z]{1,2}[0-9][A-Z0-9]?([0-9][A-Z]{0,2})?$", RegexOptions.IgnoreCase);

        public bool IsValid(string postcode)
        {
            return postcode != null && Pattern.IsMatch(Regex.Replace(postcode, @"\s", ""));
        }
    }
}
