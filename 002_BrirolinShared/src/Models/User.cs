/*
 * Holds a user's first and last name, email address and zip code.
 */
namespace Brirolin.Shared.Models
{
    public class User
    {
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string EmailAddress { get; set; }
        public string Zip { get; set; }
    }
}
