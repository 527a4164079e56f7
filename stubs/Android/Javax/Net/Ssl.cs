// Stand-in for Javax.Net and Javax.Net.Ssl of Mono.Android: HttpsURLConnection, SSLContext,
// KeyManagerFactory. Client certificates go to .NET's TLS; the server is trusted by the system
// store or, like a certificate installed on the device, by the file named in BRIROLIN_BACKEND_CERT.
using System;
using System.IO;
using System.Linq;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using Android.Runtime;
using Java.Security;

namespace Javax.Net
{
    public abstract class SocketFactory : Java.Lang.Object
    {
    }
}

namespace Javax.Net.Ssl
{
    public interface IKeyManager : IJavaObject
    {
    }

    public interface ITrustManager : IJavaObject
    {
    }

    public abstract class SSLSocketFactory : SocketFactory
    {
        internal X509CertificateCollection ClientCertificates { get; set; }
    }

    public abstract class HttpsURLConnection : Java.Net.HttpURLConnection
    {
        protected HttpsURLConnection(Uri uri) : base(uri)
        {
        }

        public SSLSocketFactory SSLSocketFactory { get; set; }

        internal override X509CertificateCollection ClientCertificates => SSLSocketFactory?.ClientCertificates;
    }

    public sealed class KeyManagerFactory : Java.Lang.Object
    {
        X509Certificate2Collection _certificates;

        KeyManagerFactory()
        {
        }

        /// <summary>
        /// The algorithm is ignored; Java throws NoSuchAlgorithmException for one it does not
        /// support.
        /// </summary>
        public static KeyManagerFactory GetInstance(string algorithm)
        {
            return new KeyManagerFactory();
        }

        /// <summary>
        /// The password is ignored; Java uses it to recover the private keys and throws
        /// UnrecoverableKeyException when it is wrong.
        /// </summary>
        public void Init(KeyStore keyStore, char[] password)
        {
            _certificates = keyStore.Pkcs12Certificates ?? throw new KeyStoreException("Key store has no PKCS12 content");
        }

        public IKeyManager[] GetKeyManagers()
        {
            return new IKeyManager[] { new KeyManager(_certificates) };
        }
    }

    internal sealed class KeyManager : Java.Lang.Object, IKeyManager
    {
        public KeyManager(X509Certificate2Collection certificates)
        {
            Certificates = certificates;
        }

        public X509Certificate2Collection Certificates { get; }
    }

    public sealed class SSLContext : Java.Lang.Object
    {
        SSLContext()
        {
        }

        public SSLSocketFactory SocketFactory { get; private set; }

        public static SSLContext GetInstance(string protocol)
        {
            return new SSLContext();
        }

        /// <summary>
        /// The trust managers and random source are ignored, so server trust is not taken from them
        /// as in Java's SSLContext.
        /// </summary>
        public void Init(IKeyManager[] keyManagers, ITrustManager[] trustManagers, SecureRandom random)
        {
            var certificates = new X509CertificateCollection();
            foreach (var manager in (keyManagers ?? new IKeyManager[0]).OfType<KeyManager>())
            {
                certificates.AddRange(manager.Certificates.Where(c => c.HasPrivateKey).ToArray());
            }
            SocketFactory = new ContextSocketFactory { ClientCertificates = certificates };
        }

        sealed class ContextSocketFactory : SSLSocketFactory
        {
        }
    }

    /// <summary>The device's server-certificate trust: the system store plus the installed backend certificate.</summary>
    internal static class DeviceTrust
    {
        public const string CertificateVariable = "BRIROLIN_BACKEND_CERT";

        public static bool IsTrusted(X509Certificate certificate, SslPolicyErrors errors)
        {
            if (errors == SslPolicyErrors.None)
            {
                return true;
            }
            var installed = LoadInstalled();
            return installed != null && certificate != null && installed.RawData.AsSpan().SequenceEqual(certificate.GetRawCertData());
        }

        static X509Certificate2 LoadInstalled()
        {
            var path = Environment.GetEnvironmentVariable(CertificateVariable);
            if (string.IsNullOrEmpty(path) || !File.Exists(path))
            {
                return null;
            }
            try
            {
                return X509CertificateLoader.LoadCertificateFromFile(path);
            }
            catch (Exception)
            {
                return X509CertificateLoader.LoadPkcs12FromFile(path, null);
            }
        }
    }
}
