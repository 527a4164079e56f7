/*
 * Enumerates seven event fragment types, from Now through SearchOnTv.
 */
namespace Brirolin.Droid.Utilities
{
    public enum EventFragmentType
    {
        Now,
        Next,
        Later,
        NowNext,
        Earlier,
        SearchOnDemand,
        SearchOnTv
    }
}
