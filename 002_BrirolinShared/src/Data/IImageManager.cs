/*
 * Syncs channel and player images and builds image URLs from subpaths, pixel sizes, ImageType and
 * display flags. SetScale takes an integer scale.
 */
using System.Threading.Tasks;

namespace Brirolin.Shared.Data
{
    public interface IImageManager
    {
        Task SyncChannelImagesAsync();
        Task SyncPlayersImagesAsync();
        string DownloadUrl(string subpath, int widthPx, int heightPx, int dimn = 1);
        string DownloadUrlEvents(string subpath, bool thumbnail = true, bool isShowcase = false);
        string GetUrlForCache(string url, ImageType imageType, bool thumbnail = true, bool isShowcase = false, bool forceLarge = false, bool forceSize = false, bool preferWide = false, bool preferHighRes = false, bool isFullScreenImage = false);
        void SetScale(int scale);
    }

    /// <summary>
    /// Only Channels, Events and Players are distinct values (0, 1 and 2); every other member is an
    /// alias. For example, Showcase equals Events, so a switch cannot give aliases separate cases
    /// without a duplicate-case compile error.
    /// </summary>
    public enum ImageType
    {
        Channels,
        Events,
        Players,
        Channel = Channels,
        OnDemand = Players,
        Programme = Events,
        Preview = Events,
        Showcase = Events,
        Asset = Events,
        Square = Events,
        Landscape = Events,
        FullSize = Events,
        Event = Events,
        TvDetail = Events,
        ListParabolic = Events,
    }
}
