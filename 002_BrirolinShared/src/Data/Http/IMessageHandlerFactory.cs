/*
 * Creates an HttpMessageHandler on each call to Create.
 */
using System.Net.Http;

namespace Brirolin.Shared.Data.Http
{
    public interface IMessageHandlerFactory
    {
        HttpMessageHandler Create();
    }
}
