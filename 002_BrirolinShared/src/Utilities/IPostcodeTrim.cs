/*
 * Maps a postcode string to another string through one Execute call.
 */
namespace Brirolin.Shared.Utilities
{
    public interface IPostcodeTrim
    {
        string Execute(string postcode);
    }
}
