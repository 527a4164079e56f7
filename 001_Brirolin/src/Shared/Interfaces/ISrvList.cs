/*
 * Single asynchronous method that loads a ChannelListResponse.
 */
using Brirolin.Shared.Models;


using System.Threading.Tasks;

namespace Brirolin.Shared.Interfaces
{
    public interface ISrvList
    {
        Task<ChannelListResponse> LoadChannelListType1();
    }
}
