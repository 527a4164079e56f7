/*
 * Runs device discovery asynchronously and resolves to a nullable DateTime.
 */
using System;
using System.Threading.Tasks;

namespace Brirolin.Shared.Data.Remote.Commands
{
    public interface IDiscoverDevicesCommand
    {
        Task<DateTime?> Execute();
    }
}
