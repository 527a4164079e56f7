/*
 * Asynchronously fetches an AuthFile; Execute takes no arguments.
 */
using System.Threading.Tasks;
using Brirolin.Shared.Models;

namespace Brirolin.Shared.Data.Http
{
    public interface IGetAuthFileQuery
    {
        Task<AuthFile> Execute();
    }
}
