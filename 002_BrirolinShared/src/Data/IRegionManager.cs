/*
 * Returns the current Region synchronously. Postcodes are set asynchronously from FSID,
 * remote-control or paired-box sources, or synchronously as a manual Region.
 */
using System.Threading.Tasks;
using Brirolin.Shared.Models;

namespace Brirolin.Shared.Data
{
    public interface IRegionManager
    {
        Region GetRegion();
        Task SetFsidPostcode(string postcode);
        Task SetRemoteControlPostcode(string postcode);
        Task SetPairedBoxPostcode(string postcode);
        void SetManualPostcode(Region region);
    }
}
