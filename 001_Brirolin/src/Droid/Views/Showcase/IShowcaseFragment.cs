/*
 * Exposes an integer filter as a read-only property plus a separate setter method.
 */
namespace Brirolin.Droid.Views.Showcase
{
    public interface IShowcaseFragment
    {
        int Filter { get; }

        void SetFilter(int filter);
    }
}
