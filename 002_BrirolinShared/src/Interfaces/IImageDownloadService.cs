/*
 * Image loader with an Initialize call and loaders for one URL or a list. The list can be loaded
 * synchronously, and both return a bool.
 */
using System.Collections.Generic;

namespace Brirolin.Shared.Interfaces
{
    public interface IImageDownloadService
    {
        void Initialize();
        bool LoadImages(List<string> listImages, bool isSync = false);
        bool LoadImage(string url);
    }
}
