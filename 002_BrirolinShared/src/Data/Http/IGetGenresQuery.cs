/*
 * Asynchronously fetches the genre list as a List of Genre.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Brirolin.Shared.Models;

namespace Brirolin.Shared.Data.Http
{
    public interface IGetGenresQuery
    {
        Task<List<Genre>> Execute();
    }
}
