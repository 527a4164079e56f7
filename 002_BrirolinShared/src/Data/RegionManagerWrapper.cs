/*
 * Adapts region handling onto the legacy Settings datastore. Each call reads the Settings object,
 * changes one region slot on its RegionManager, and stores the whole object back. The three
 * postcode setters follow one pattern. They skip all work when the postcode already matches by
 * ordinal comparison, clear the slot on null, and otherwise look the postcode up through the
 * region query before storing. Manual regions arrive already resolved, so no lookup is made for
 * them.
 */
using System;
using System.Threading.Tasks;

using Brirolin.Shared.Data.Http;
using Brirolin.Shared.Interfaces;
using Brirolin.Shared.Models;

namespace Brirolin.Shared.Data
{
	/// <summary>
	/// Hopefully a temporary wrapper whilst things change underneath us. Proxies to legacy settings and syncs new <see cref="Region"/> data where possible.
	/// </summary>
	public class RegionManagerWrapper : IRegionManager
	{
		readonly IDatastore<Settings> _legacySettingsService;
		readonly IGetRegionForPostcodeQuery _regionQuery;

		public RegionManagerWrapper(
			IDatastore<Settings> legacySettingsService,
			IGetRegionForPostcodeQuery regionQuery,
			IBuildConfiguration buildConfiguration)
		{
			_legacySettingsService = legacySettingsService;
			_regionQuery = regionQuery;
			// Applied to the retrieved settings on every construction. StoreData is not called
			// here, so the constructor itself does not write this value back.
			_legacySettingsService.RetrieveData().RegionManager.ForcedRegion = buildConfiguration.ForcedRegion;
		}

		public Region GetRegion() => _legacySettingsService.RetrieveData().RegionManager.CurrentRegion();

		public async Task SetFsidPostcode(
			string postcode)
		{
			var settings = _legacySettingsService.RetrieveData();
			// The comparison is ordinal and case-sensitive, so "ab1" differs from "AB1" and
			// triggers a lookup. A null postcode with no current Fsid counts as equal and does
			// nothing.
			if (!string.Equals(postcode, settings.RegionManager.Fsid?.Postcode, StringComparison.Ordinal))
			{
				if (postcode == null)
				{
					settings.RegionManager.Fsid = null;
				}
				else
				{
					var region = await _regionQuery.Execute(postcode).ConfigureAwait(false);
					// A null lookup result keeps the old region, but the settings are still stored
					// below.
					if (region != null)
					{
						settings.RegionManager.Fsid = region;
					}
				}

				_legacySettingsService.StoreData(settings);
			}
		}

		public async Task SetRemoteControlPostcode(
			string postcode)
		{
			var settings = _legacySettingsService.RetrieveData();
			if (!string.Equals(postcode, settings.RegionManager.LocalBox?.Postcode, StringComparison.Ordinal))
			{
				if (postcode == null)
				{
					settings.RegionManager.LocalBox = null;
				}
				else
				{
					var region = await _regionQuery.Execute(postcode).ConfigureAwait(false);
					if (region != null)
					{
						settings.RegionManager.LocalBox = region;
					}
				}

				_legacySettingsService.StoreData(settings);
			}
		}

		public async Task SetPairedBoxPostcode(
			string postcode)
		{
			var settings = _legacySettingsService.RetrieveData();
			if (!string.Equals(postcode, settings.RegionManager.PairedBox?.Postcode, StringComparison.Ordinal))
			{
				if (postcode == null)
				{
					settings.RegionManager.PairedBox = null;
				}
				else
				{
					var region = await _regionQuery.Execute(postcode).ConfigureAwait(false);
					if (region != null)
					{
						settings.RegionManager.PairedBox = region;
					}
				}

				_legacySettingsService.StoreData(settings);
			}
		}

		public void SetManualPostcode(
			Region region)
		{
			var settings = _legacySettingsService.RetrieveData();
			// Only postcodes are compared, so a region with the same postcode but other changed
			// fields is not stored.
			if (!string.Equals(region?.Postcode, settings.RegionManager.Manual?.Postcode, StringComparison.Ordinal))
			{
				settings.RegionManager.Manual = region;
				_legacySettingsService.StoreData(settings);
			}
		}
	}
}
