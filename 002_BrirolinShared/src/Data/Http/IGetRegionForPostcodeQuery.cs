/*
 * Asynchronously resolves a postcode string to a Region.
 */
using System.Threading.Tasks;
using Brirolin.Shared.Models;

namespace Brirolin.Shared.Data.Http
{
    public interface IGetRegionForPostcodeQuery
    {
        Task<Region> Execute(string postcode);
    }
}
