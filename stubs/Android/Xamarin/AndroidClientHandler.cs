// Stand-in for Xamarin.Android.Net.AndroidClientHandler: a .NET handler that trusts what the
// device trusts (system store plus the installed backend certificate, see Javax.Net.Ssl).
using System.Net.Http;
using Javax.Net.Ssl;

namespace Xamarin.Android.Net
{
    public class AndroidClientHandler : HttpClientHandler
    {
        public AndroidClientHandler()
        {
            ServerCertificateCustomValidationCallback = (request, certificate, chain, errors) => DeviceTrust.IsTrusted(certificate, errors);
        }
    }
}
