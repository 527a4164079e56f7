/*
 * Base for form-encoded authentication operations: it defines form field names and fixed values,
 * builds URL-encoded bodies and creates random secrets.
 */
using System.Net;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;

namespace Brirolin.Shared.Data.Http
{
    public abstract class JrBaseOperation
    {
        /// <summary>
        /// One cryptographic generator shared by all derived operations; GenerateRandomSecret locks
        /// it around each use.
        /// </summary>
        private static readonly RandomNumberGenerator _random = RandomNumberGenerator.Create();
        protected const string ClientId = "client_id";
        protected const string RedirectUri = "redirect_uri";
        protected const string ResponseType = "response_type";
        protected const string Locale = "locale";
        protected const string Form = "form";
        protected const string Flow = "flow";
        protected const string FlowVersion = "flow_version";
        protected const string RefreshSecret = "refresh_secret";
        protected const string LoginEmail = "traditionalSignIn_emailAddress";
        protected const string LoginPassword = "traditionalSignIn_password";

        protected const string RedirectUriLocalhost = "https://localhost";
        protected const string ResponseTypeToken = "token";
        protected const string LocaleEnUs = "en-US";

        protected static string GenerateRandomSecret()
        {
            const int secretLength = 20;
            var buffer = new byte[secretLength];
            lock (_random)
            {
                _random.GetBytes(buffer);
            }
            // Each of the 20 bytes becomes two lower-case hex digits, giving a 40-character
            // string.
            var sb = new StringBuilder(buffer.Length * 2);
            foreach (var b in buffer)
            {
                sb.AppendFormat("{0:x2}", b);
            }
            sb[0] = 'a'; // it seems that random secrets with a leading number are not working
            return sb.ToString();
        }
        
        protected static void Put(string key, string val, StringBuilder regData)
        {
            if (regData.Length > 0)
            {
                regData.Append('&');
            }
            // Only the value is URL-encoded, and the key is appended as given. For example,
            // Put("a", "x y") on a builder holding "k=v" gives "k=v&a=x+y".
            regData.Append(key + "=" + WebUtility.UrlEncode(val));
        }

        protected static HttpContent GetBodyAsHttpContent(string body)
        {
            // Marks text built by Put as UTF-8 form data.
            return new StringContent(body, Encoding.UTF8, "application/x-www-form-urlencoded");
        }
    }
}
