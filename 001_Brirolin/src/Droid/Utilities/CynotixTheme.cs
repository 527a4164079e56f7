/*
 * Enumerates five themes: Showcase, MyTv, OnDemand, TvGuide and Search.
 */
namespace Brirolin.Droid.Utilities
{
    public enum CynotixTheme
    {
        Showcase,
        MyTv,
        OnDemand,
        TvGuide,
        Search
    }
}
