// Stand-in for Java.Net (URL, URLConnection, HttpURLConnection, ResponseCache) of Mono.Android:
// a connection makes a real HTTP(S) request with .NET's HttpClient when its input is read.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using Javax.Net.Ssl;

namespace Java.Net
{
    public class URL : Java.Lang.Object
    {
        readonly Uri _uri;

        /// <summary>
        /// Any absolute URI is accepted here, and an unsupported scheme fails only in
        /// OpenConnection, whereas Java's URL constructor throws MalformedURLException at once.
        /// </summary>
        public URL(string spec)
        {
            if (!Uri.TryCreate(spec, UriKind.Absolute, out _uri))
            {
                throw new MalformedURLException("no protocol: " + spec);
            }
        }

        public URLConnection OpenConnection()
        {
            if (_uri.Scheme == Uri.UriSchemeHttps)
            {
                return new SecureConnection(_uri);
            }
            if (_uri.Scheme == Uri.UriSchemeHttp)
            {
                return new PlainConnection(_uri);
            }
            throw new MalformedURLException("unknown protocol: " + _uri.Scheme);
        }

        public override string ToString()
        {
            return _uri.ToString();
        }

        sealed class PlainConnection : HttpURLConnection
        {
            public PlainConnection(Uri uri) : base(uri)
            {
            }
        }

        sealed class SecureConnection : HttpsURLConnection
        {
            public SecureConnection(Uri uri) : base(uri)
            {
            }
        }
    }

    public class MalformedURLException : Java.IO.IOException
    {
        public MalformedURLException(string message) : base(message)
        {
        }
    }

    public abstract class URLConnection : Java.Lang.Object
    {
        readonly Dictionary<string, string> _headers = new Dictionary<string, string>();
        HttpClient _client;
        Stream _body;

        protected URLConnection(Uri uri)
        {
            Url = uri;
        }

        internal Uri Url { get; }

        public int ConnectTimeout { get; set; }

        public int ReadTimeout { get; set; }

        public bool UseCaches { get; set; } = true;

        /// <summary>
        /// There is no check for an open connection, whereas Java's setRequestProperty throws
        /// IllegalStateException once connected.
        /// </summary>
        public void SetRequestProperty(string key, string value)
        {
            _headers[key] = value;
        }

        /// <summary>Sends the GET request (once) and returns the response body.</summary>
        public Stream InputStream
        {
            get
            {
                if (_body == null)
                {
                    _body = Send();
                }
                return _body;
            }
        }

        internal virtual X509CertificateCollection ClientCertificates => null;

        Stream Send()
        {
            var handler = new SocketsHttpHandler
            {
                UseCookies = false,
                SslOptions = new SslClientAuthenticationOptions
                {
                    ClientCertificates = ClientCertificates,
                    RemoteCertificateValidationCallback = (sender, cert, chain, errors) => DeviceTrust.IsTrusted(cert, errors)
                }
            };
            if (ConnectTimeout > 0)
            {
                handler.ConnectTimeout = TimeSpan.FromMilliseconds(ConnectTimeout);
            }
            _client = new HttpClient(handler);
            // ReadTimeout is added to ConnectTimeout to bound the whole request (5000 + 10000
            // gives 15 s), unlike Java's timeout between reads.
            _client.Timeout = ReadTimeout > 0 ? TimeSpan.FromMilliseconds(ConnectTimeout + ReadTimeout) : System.Threading.Timeout.InfiniteTimeSpan;

            var request = new HttpRequestMessage(HttpMethod.Get, Url);
            foreach (var header in _headers)
            {
                request.Headers.TryAddWithoutValidation(header.Key, header.Value);
            }
            if (!UseCaches)
            {
                request.Headers.CacheControl = new System.Net.Http.Headers.CacheControlHeaderValue { NoCache = true };
            }
            try
            {
                var response = _client.Send(request);
                if (!response.IsSuccessStatusCode)
                {
                    throw new Java.IO.IOException($"{Url} returned HTTP {(int)response.StatusCode}");
                }
                // The whole body is read into memory before it is returned, where Java's stream
                // reads from the socket as it goes.
                var body = new MemoryStream();
                response.Content.ReadAsStream().CopyTo(body);
                body.Position = 0;
                return body;
            }
            catch (Exception ex) when (!(ex is Java.IO.IOException))
            {
                throw new Java.IO.IOException(ex.Message, ex);
            }
        }

        internal void Close()
        {
            _body?.Dispose();
            _client?.Dispose();
            _client = null;
        }
    }

    public abstract class HttpURLConnection : URLConnection
    {
        protected HttpURLConnection(Uri uri) : base(uri)
        {
        }

        public virtual void Disconnect()
        {
            Close();
        }
    }

    public abstract class ResponseCache : Java.Lang.Object
    {
    }
}
