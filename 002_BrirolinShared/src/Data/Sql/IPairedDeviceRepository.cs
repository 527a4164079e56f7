/*
 * Stores paired-device rows: reads the default or the full list, replaces the list, or clears it.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Brirolin.Shared.Data.Sql
{
    public interface IPairedDeviceRepository
    {
        Task<PairedDeviceRow> GetDefault();
        Task<List<PairedDeviceRow>> Get();
        Task Replace(List<PairedDeviceRow> devices);
        Task Clear();
    }
}
