/*
 * Groups the current auth tokens with the signed-in user in one object.
 */
namespace Brirolin.Shared.Models.Janrain
{
    public class JanRainState
    {
        public AuthToken AuthToken { get; set; }

        public SignedInUser SignedInUser { get; set; }
    }
}
