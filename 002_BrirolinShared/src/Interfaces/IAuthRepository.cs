/*
 * Stores an AuthFile and exposes the stored one through a read-only property.
 */
using Brirolin.Shared.Models;

namespace Brirolin.Shared.Interfaces
{
    public interface IAuthRepository 
    {
        void StoreAuthFile(AuthFile authFile);
        AuthFile AuthFile { get; }
    }
}
