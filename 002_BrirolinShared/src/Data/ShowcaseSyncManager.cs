/*
 * Syncs showcase events into the local showcase repository. The time, settings, region, messenger
 * and channel dependencies are passed straight to the RegionBasedQuerySyncManager base.
 */
using System.Threading.Tasks;

using Brirolin.Shared.Data.Files;
using Brirolin.Shared.Data.Http;
using Brirolin.Shared.Data.Sql;
using Brirolin.Shared.Interfaces;
using Brirolin.Shared.Models;

namespace Brirolin.Shared.Data
{
	public class ShowcaseSyncManager
		: RegionBasedQuerySyncManager
		, IShowcaseSyncManager
	{
		readonly IGetShowcaseEventsQuery _query;
		readonly IShowcaseRepository _repository;

		public ShowcaseSyncManager(
			IGetShowcaseEventsQuery query,
			IShowcaseRepository repository,
			TimeProvider timeProvider,
			ISettingsService settingsService,
			IRegionManager regionManager,
			IMessenger messenger,
			IChannelRepository channelRepository)
			: base(timeProvider, settingsService, regionManager, messenger, channelRepository)
		{
			_query = query;
			_repository = repository;
		}

		protected override async Task<bool> DoSync()
		{
			var response = await _query.Execute().ConfigureAwait(false);
			// A null response counts as a failed sync and leaves the stored events untouched. Any
			// other response replaces the whole set.
			if (response == null)
			{
				return false;
			}

			_repository.Replace(response);
			return true;
		}
	}
}
