// Stand-in for Google Play services (Xamarin.GooglePlayServices.*): Analytics hit builders,
// Smart Lock credentials (kept in memory on this device), availability, provider installer.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Gms.Auth.Api.Credentials;
using Android.Gms.Common.Apis;

namespace Android.Gms.Analytics.HitBuilders
{
    public class HitBuilder : Java.Lang.Object
    {
        internal readonly Dictionary<string, string> Fields = new Dictionary<string, string>();
    }

    public class EventBuilder : HitBuilder
    {
        public EventBuilder(string category, string action)
        {
            Fields["category"] = category;
            Fields["action"] = action;
        }

        public EventBuilder SetLabel(string label)
        {
            Fields["label"] = label;
            return this;
        }

        public EventBuilder SetValue(long value)
        {
            Fields["value"] = value.ToString();
            return this;
        }
    }
}

namespace Android.Gms.Common
{
    public sealed class ConnectionResult : Java.Lang.Object
    {
        public const int Success = 0;
    }

    public class GoogleApiAvailabilityLight : Java.Lang.Object
    {
        public virtual int IsGooglePlayServicesAvailable(Context context)
        {
            return ConnectionResult.Success;
        }
    }

    public class GoogleApiAvailability : GoogleApiAvailabilityLight
    {
        public static GoogleApiAvailability Instance { get; } = new GoogleApiAvailability();

        /// <summary>
        /// Availability is always Success here, unlike Play services, which checks whether the
        /// device has a usable Play services install.
        /// </summary>
        public override int IsGooglePlayServicesAvailable(Context context)
        {
            return ConnectionResult.Success;
        }
    }
}

namespace Android.Gms.Security
{
    public sealed class ProviderInstaller : Java.Lang.Object
    {
        /// <summary>.NET's TLS is current already; nothing to install.</summary>
        public static void InstallIfNeeded(Context context)
        {
        }
    }
}

namespace Android.Gms.Common.Apis
{
    public class Api : Java.Lang.Object
    {
    }

    public interface IResult : IJavaObject
    {
        Statuses Status { get; }
    }

    public sealed class Statuses : Java.Lang.Object, IResult
    {
        internal Statuses(bool success, string message)
        {
            IsSuccess = success;
            StatusMessage = message;
        }

        public bool HasResolution => Resolution != null;

        public bool IsSuccess { get; }

        /// <summary>
        /// Resolution is always null, so HasResolution is false, unlike Play services, which can
        /// attach an intent that lets the user settle the problem, such as a credential picker.
        /// </summary>
        public PendingIntent Resolution => null;

        public string StatusMessage { get; }

        public Statuses Status => this;
    }

    public abstract class PendingResult : Java.Lang.Object
    {
        public abstract void SetResultCallback<T>(Action<T> callback) where T : class, IResult;
    }

    /// <summary>A result computed when the call is made and delivered on a worker thread, as Play services does.</summary>
    internal sealed class CompletedResult : PendingResult
    {
        readonly IResult _result;

        public CompletedResult(IResult result)
        {
            _result = result;
        }

        public override void SetResultCallback<T>(Action<T> callback)
        {
            Task.Run(() => callback(_result as T));
        }
    }

    public abstract class GoogleApiClient : Java.Lang.Object
    {
        public abstract bool IsConnected { get; }

        public abstract void Connect();

        public abstract void Disconnect();

        public interface IConnectionCallbacks : IJavaObject
        {
            void OnConnected(Bundle connectionHint);

            void OnConnectionSuspended(int cause);
        }

        public class Builder : Java.Lang.Object
        {
            readonly List<IConnectionCallbacks> _callbacks = new List<IConnectionCallbacks>();

            public Builder(Context context)
            {
            }

            /// <summary>
            /// The API is ignored, so Build also works when none was added; Play services fails to
            /// build a client without at least one API.
            /// </summary>
            public Builder AddApi(Api api)
            {
                return this;
            }

            public Builder AddConnectionCallbacks(IConnectionCallbacks callbacks)
            {
                _callbacks.Add(callbacks);
                return this;
            }

            public GoogleApiClient Build()
            {
                return new Client(_callbacks);
            }
        }

        sealed class Client : GoogleApiClient
        {
            readonly List<IConnectionCallbacks> _callbacks;
            bool _connected;

            public Client(List<IConnectionCallbacks> callbacks)
            {
                _callbacks = callbacks;
            }

            public override bool IsConnected => _connected;

            public override void Connect()
            {
                if (_connected)
                {
                    return;
                }
                _connected = true;
                AndroidStandIn.Platform.Post(() => _callbacks.ForEach(c => c.OnConnected(null)));
            }

            public override void Disconnect()
            {
                _connected = false;
            }
        }
    }
}

namespace Android.Gms.Auth.Api
{
    public sealed class Auth : Java.Lang.Object
    {
        public static global::Android.Gms.Common.Apis.Api CREDENTIALS_API { get; } = new global::Android.Gms.Common.Apis.Api();

        public static ICredentialsApi CredentialsApi { get; } = new CredentialStore();
    }
}

namespace Android.Gms.Auth.Api.Credentials
{
    public sealed class Credential : Java.Lang.Object
    {
        Credential(string id, string password)
        {
            Id = id;
            Password = password;
        }

        public string Id { get; }

        public string Password { get; }

        public sealed class Builder : Java.Lang.Object
        {
            readonly string _id;
            string _password;

            public Builder(string id)
            {
                _id = id;
            }

            public Builder SetPassword(string password)
            {
                _password = password;
                return this;
            }

            public Credential Build()
            {
                return new Credential(_id, _password);
            }
        }
    }

    public sealed class CredentialRequest : Java.Lang.Object
    {
        internal bool PasswordLoginSupported { get; private set; }

        public sealed class Builder : Java.Lang.Object
        {
            readonly CredentialRequest _request = new CredentialRequest();

            public Builder SetPasswordLoginSupported(bool supported)
            {
                _request.PasswordLoginSupported = supported;
                return this;
            }

            public CredentialRequest Build()
            {
                return _request;
            }
        }
    }

    public interface ICredentialRequestResult : IResult
    {
        Credential Credential { get; }
    }

    public interface ICredentialsApi : IJavaObject
    {
        PendingResult Delete(GoogleApiClient client, Credential credential);

        PendingResult DisableAutoSignIn(GoogleApiClient client);

        PendingResult Request(GoogleApiClient client, CredentialRequest request);

        PendingResult Save(GoogleApiClient client, Credential credential);
    }

    /// <summary>Smart Lock for this device: one saved password credential per id, in memory.</summary>
    internal sealed class CredentialStore : Java.Lang.Object, ICredentialsApi
    {
        readonly Dictionary<string, Credential> _saved = new Dictionary<string, Credential>();
        bool _autoSignInDisabled;

        public PendingResult Delete(GoogleApiClient client, Credential credential)
        {
            lock (_saved)
            {
                return Done(_saved.Remove(credential.Id), "Credential not found");
            }
        }

        public PendingResult DisableAutoSignIn(GoogleApiClient client)
        {
            _autoSignInDisabled = true;
            return Done(true, null);
        }

        /// <summary>
        /// Without a picker this returns whichever saved credential the dictionary enumerates last;
        /// Play services asks the user to choose when several are saved, and after
        /// DisableAutoSignIn it offers the picker instead of failing.
        /// </summary>
        public PendingResult Request(GoogleApiClient client, CredentialRequest request)
        {
            lock (_saved)
            {
                Credential found = null;
                if (!_autoSignInDisabled && request.PasswordLoginSupported)
                {
                    foreach (var credential in _saved.Values)
                    {
                        found = credential;
                    }
                }
                var status = new Statuses(found != null, found != null ? null : "Sign in required");
                return new CompletedResult(new RequestResult(status, found));
            }
        }

        public PendingResult Save(GoogleApiClient client, Credential credential)
        {
            lock (_saved)
            {
                _saved[credential.Id] = credential;
                _autoSignInDisabled = false;
                return Done(true, null);
            }
        }

        static PendingResult Done(bool success, string failure)
        {
            return new CompletedResult(new Statuses(success, success ? null : failure));
        }

        sealed class RequestResult : Java.Lang.Object, ICredentialRequestResult
        {
            public RequestResult(Statuses status, Credential credential)
            {
                Status = status;
                Credential = credential;
            }

            public Statuses Status { get; }

            public Credential Credential { get; }
        }
    }
}

namespace Android.Gms.Common.Data
{
    // The app's RegisterFragment imports this namespace (data buffers) without using a type of it.
    internal static class NamespaceMarker
    {
    }
}
