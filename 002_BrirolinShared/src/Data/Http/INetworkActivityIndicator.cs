/*
 * Start hands back an IDisposable, while Stop is a separate call that takes no token.
 */
using System;

namespace Brirolin.Shared.Data.Http
{
    public interface INetworkActivityIndicator
    {
        IDisposable Start();
        void Stop();
    }
}
