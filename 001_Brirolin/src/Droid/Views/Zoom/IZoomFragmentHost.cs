/*
 * Zoom host contract that extends IEventFragmentParent with a check on whether a connection is
 * available.
 */
using Brirolin.Droid.Fragments;

namespace Brirolin.Droid.Views.Zoom
{
    public interface IZoomFragmentHost : IEventFragmentParent
    {
        bool IsConnectionAvailable();
    }
}
