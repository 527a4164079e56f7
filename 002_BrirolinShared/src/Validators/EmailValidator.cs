using System.Text.RegularExpressions;

namespace Brirolin.Shared.Validators
{
    /// <summary>
    /// Accepts one "@" with a non-empty local part and a dotted domain, and no spaces.
    /// </summary>
    public class EmailValidator : IEmailValidator
    {
        private static readonly Regex Pattern = new Regex(@"^[^@\s]+@[^@\s.]+(\.[^@\s.]+)+$");

        public bool IsValid(string email)
        {
            return email != null && Pattern.IsMatch(email.Trim());
        }
    }
}
