/*
 * Builds sized image URLs on the image base path from the auth file, and downloads channel logos
 * and player images that are not yet marked as cached. Every pixel size is multiplied by the scale
 * set through SetScale, and the scale is also sent as a query value. For this reason SetScale must
 * be called before the URLs are built or the syncs run. GetUrlForCache picks sizes by image type
 * so that URLs match the ones the syncs downloaded.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Brirolin.Shared.Data.Sql;
using Brirolin.Shared.Interfaces;

namespace Brirolin.Shared.Data
{
    public class ImageManager : IImageManager
    {
        private const string ImgUrlFormat = "{0}/{1}";
        /// <summary>
        /// Fields are base path, width, height, the dimn value, subpath and scale. For example,
        /// base "B", 200, 200, 1, subpath "/x.png" and scale 1 give "B/200x200-1/x.png?scale=1".
        /// The subpath follows the dimn value directly, with no separator added.
        /// </summary>
        private const string ImgFullUrlFormat = "{0}/{1}x{2}-{3}{4}?scale={5}";
        private IAuthRepository _authRepository;
        private IChannelRepository _channelRepository;
        private IDeepLinkRepository _deepLinkRepository;
        private IImageDownloadService _imageDownloader;
        private const int ChannelsPerIteration = 30;
        /// <summary>
        /// Starts at 1, so the sizes are the base values until SetScale changes them.
        /// </summary>
        private int _scale = 1;

        public ImageManager(IAuthRepository authRepository, IChannelRepository channelRepository,
            IDeepLinkRepository deepLinkRepository, IImageDownloadService imageDownloader)
        {
            _authRepository = authRepository;
            _channelRepository = channelRepository;
            _deepLinkRepository = deepLinkRepository;
            _imageDownloader = imageDownloader;
        }

        public async Task SyncChannelImagesAsync()
        {
            var channels = await _channelRepository.GetAll();

            if (channels == null || channels.Count == 0) return;

            foreach (var channel in channels.Where(x => !x.LogoCached))
            {
                // Only logos not yet marked as cached are requested, and the flag takes the result
                // of LoadImage. With scale 2 the URL asks for 400x400 and carries scale=2.
                channel.LogoCached = _imageDownloader.LoadImage(DownloadUrl(channel.LogoUrl, 200 * _scale, 200 * _scale));
            }
        }

        public async Task SyncPlayersImagesAsync()
        {
            var players = await _deepLinkRepository.GetPlayers();
            
            if (players == null || players.Count == 0) return;

            foreach (var player in players.Where(x => !x.LogoCached))
            {
                player.LogoCached = _imageDownloader.LoadImage(DownloadUrl(player.Image, 400 * _scale, 400 * _scale));
                // The 800-pixel version is also requested, but only the 400-pixel result decides
                // the cached flag.
                _imageDownloader.LoadImage(DownloadUrl(player.Image, 800 * _scale, 800 * _scale));
            }
        }

        public string DownloadUrl(string subpath, int widthPx, int heightPx, int dimn = 1)
        {
            try
            {
                // If AuthFile or Paths is null, the exception is caught below and the method
                // returns null.
                var imgUrl = _authRepository.AuthFile.Paths.Image;
                return string.Format(ImgFullUrlFormat, imgUrl, widthPx, heightPx, dimn, subpath, _scale);
            }
            catch (Exception)
            {
                return null;
            }
        }

        public string DownloadUrlEvents(string subpath, bool thumbnail = true, bool isShowcase = false)
        {
            try
            {
                // An empty or null subpath gives null here, while DownloadUrl would still build a
                // URL from it.
                if (string.IsNullOrEmpty(subpath))
                    return null;

                var imgUrl = _authRepository.AuthFile.Paths.Image;
                int size = GetImageSize(thumbnail, isShowcase);
                return string.Format(ImgFullUrlFormat, imgUrl, size, size, 1, subpath, _scale);

            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// The sizes are 380 for a showcase thumbnail, 300 for any other thumbnail, and 800
        /// otherwise, each multiplied by the scale; with scale 2 a plain thumbnail is 600.
        /// </summary>
        private int GetImageSize(bool thumbnail, bool isShowcase)
        {
            if (thumbnail && isShowcase)
            {
                return 380 * _scale;
            }
            else if (thumbnail && !isShowcase)
            {
                return 300 * _scale;
            }
            else
            {
                return 800 * _scale;
            }
        }

        public string GetUrlForCache(string url, ImageType imageType, bool thumbnail = true, bool isShowcase = false, bool forceLarge = false, bool forceSize = false, bool preferWide = false, bool preferHighRes = false, bool isFullScreenImage = false)
        {
            // Any of forceLarge, preferHighRes or isFullScreenImage turns off the thumbnail size.
            // forceSize and preferWide are not read.
            thumbnail = thumbnail && !forceLarge && !preferHighRes && !isFullScreenImage;
            // A null URL or one containing "mystuff" gives an empty string, whereas an unknown
            // image type falls through to null.
            if (url == null || url.Contains("mystuff")) return string.Empty;

            if (imageType == ImageType.Channels) return DownloadUrl(url, 200 * _scale, 200 * _scale);
            else if (imageType == ImageType.Players) return DownloadUrl(url, thumbnail ? 400 * _scale : 800 * _scale, thumbnail ? 400 * _scale : 800 * _scale);
            else if (imageType == ImageType.Events) return DownloadUrl(url, GetImageSize(thumbnail, isShowcase), GetImageSize(thumbnail, isShowcase));
            return null;
        }

        private string GetFolderName(ImageType imageType)
        {
            switch (imageType)
            {
                case ImageType.Channels:
                    return "Channels";
                case ImageType.Events:
                    return "Events";
                case ImageType.Players:
                    return "Players";
                default:
                    return null;
            }
        }

        /// <summary>
        /// No check is made on the value; a scale of 0 gives 0x0 sizes in every URL.
        /// </summary>
        public void SetScale(int scale)
        {
            _scale = scale;
        }

    }

}
