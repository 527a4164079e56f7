/*
 * Holds only an email string for the signed-in user.
 */
namespace Brirolin.Shared.Models.Janrain
{
    public class SignedInUser
    {
        public string Email { get; set; }
    }
}
