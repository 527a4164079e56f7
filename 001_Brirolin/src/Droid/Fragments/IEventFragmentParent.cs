/*
 * Contract for a fragment's parent, which supplies the channel list asynchronously and shows or
 * hides loading indicators, each optionally keyed by an id.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Brirolin.Shared.Models;

namespace Brirolin.Droid.Fragments
{
    public interface IEventFragmentParent
    {
        Task<List<Channel>> GetChannels();

        void HideLoading(string id = null);

        void ShowLoading(string id = null);
    }
}
