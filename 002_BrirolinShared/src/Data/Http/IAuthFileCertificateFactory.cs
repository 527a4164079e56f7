/*
 * Creates an X509Certificate2 on each Create call, which takes no arguments.
 */
using System.Security.Cryptography.X509Certificates;

namespace Brirolin.Shared.Data.Http
{
    public interface IAuthFileCertificateFactory
    {
        X509Certificate2 Create();
    }
}
