// Stand-in for Android.Content, Android.Content.PM and Android.Content.Res: contexts, intents,
// shared preferences (kept as JSON files in the data directory), resources read from the app's
// res/ folder and assets read from its Assets/ folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using Android.App;
using Android.Content.PM;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Util;
using AndroidStandIn;

namespace Android.Content
{
    public enum ActivityFlags
    {
        ClearTop = 67108864,
        NewTask = 268435456,
        ClearTask = 32768,
    }

    public enum FileCreationMode
    {
        Private = 0,
    }

    public interface IDialogInterface : Android.Runtime.IJavaObject
    {
    }

    public interface IDialogInterfaceOnCancelListener : Android.Runtime.IJavaObject
    {
        void OnCancel(IDialogInterface dialog);
    }

    public interface IDialogInterfaceOnDismissListener : Android.Runtime.IJavaObject
    {
        void OnDismiss(IDialogInterface dialog);
    }

    public interface IComponentCallbacks : Android.Runtime.IJavaObject
    {
    }

    public abstract class Context : Java.Lang.Object
    {
        public const string ConnectivityService = "connectivity";
        public const string InputMethodService = "input_method";
        public const string NotificationService = "notification";
        public const string WifiService = "wifi";

        public abstract AssetManager Assets { get; }
        public abstract Java.IO.File CacheDir { get; }
        public abstract PackageManager PackageManager { get; }
        public abstract string PackageName { get; }
        public abstract Resources Resources { get; }
        public abstract Resources.Theme Theme { get; }
        public virtual Context ApplicationContext => Platform.App;
        public abstract ISharedPreferences GetSharedPreferences(string name, FileCreationMode mode);
        public abstract Java.Lang.Object GetSystemService(string name);
        public abstract void SetTheme(int resid);
        public abstract void StartActivity(Intent intent);
        public abstract ComponentName StartService(Intent service);
        public abstract bool StopService(Intent name);

        public string GetString(int resId) => Resources.GetString(resId);

        public string GetString(int resId, params Java.Lang.Object[] formatArgs) => Resources.GetString(resId, formatArgs);

        /// <summary>
        /// This returns the plain string, so any styling markup in the resource is dropped;
        /// Android's getText keeps it as spans.
        /// </summary>
        public Java.Lang.ICharSequence GetTextFormatted(int resId) => new Java.Lang.String(Resources.GetString(resId));

        public TypedArray ObtainStyledAttributes(IAttributeSet set, int[] attrs, int defStyleAttr, int defStyleRes)
        {
            // Only attributes written on the inflated XML element are read, and defStyleAttr,
            // defStyleRes and the theme are ignored; Android falls back to them for attributes the
            // element does not set.
            return new TypedArray(set as XmlAttributeSet, attrs);
        }

        public void StartActivity(Type type) => StartActivity(new Intent(this, type));
    }

    public class ContextWrapper : Context
    {
        static readonly Dictionary<string, ISharedPreferences> Preferences = new Dictionary<string, ISharedPreferences>();
        static readonly Resources AppResources = new Resources();
        static readonly PackageManager Packages = new AppPackageManager();
        Resources.Theme _theme;

        public ContextWrapper()
        {
        }

        public ContextWrapper(Context baseContext)
        {
            BaseContext = baseContext;
        }

        protected ContextWrapper(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer)
        {
        }

        public Context BaseContext { get; internal set; }
        public override AssetManager Assets => AssetManager.Instance;
        public override Java.IO.File CacheDir => Dir("cache");
        public Java.IO.File FilesDir => Dir("files");
        public override PackageManager PackageManager => Packages;
        public override string PackageName => Platform.AppAssembly?.GetName().Name.ToLowerInvariant();
        public override Resources Resources => AppResources;
        public override Resources.Theme Theme => _theme ??= new Resources.Theme();

        static Java.IO.File Dir(string name)
        {
            var path = System.IO.Path.Combine(Platform.DataDir, name);
            Directory.CreateDirectory(path);
            return new Java.IO.File(path);
        }

        public override ISharedPreferences GetSharedPreferences(string name, FileCreationMode mode)
        {
            lock (Preferences)
            {
                if (!Preferences.TryGetValue(name, out var preferences))
                {
                    Preferences[name] = preferences = new SharedPreferences(System.IO.Path.Combine(Platform.DataDir, "shared_prefs", name + ".json"));
                }
                return preferences;
            }
        }

        public override Java.Lang.Object GetSystemService(string name)
        {
            switch (name)
            {
                case ConnectivityService:
                    return new Android.Net.ConnectivityManager();
                case InputMethodService:
                    return new Android.Views.InputMethods.InputMethodManager();
                case NotificationService:
                    return new NotificationManager();
                case WifiService:
                    return new Android.Net.Wifi.WifiManager();
                default:
                    return null;
            }
        }

        public override void SetTheme(int resid)
        {
            Theme.Id = resid;
        }

        public override void StartActivity(Intent intent)
        {
            Platform.StartActivity(this, intent, -1, null);
        }

        static readonly Dictionary<Type, Service> Services = new Dictionary<Type, Service>();

        /// <summary>Creates the service (once) on the UI thread.</summary>
        public override ComponentName StartService(Intent service)
        {
            // Only OnCreate runs, once per service type, and the returned ComponentName is always
            // empty; Android also calls onStartCommand on every start and names the started
            // service.
            Platform.Post(() =>
            {
                if (!Services.ContainsKey(service.ComponentType))
                {
                    var instance = (Service)Activator.CreateInstance(service.ComponentType);
                    Services[service.ComponentType] = instance;
                    instance.OnCreate();
                }
            });
            return new ComponentName();
        }

        public override bool StopService(Intent name)
        {
            Platform.Post(() =>
            {
                if (Services.Remove(name.ComponentType, out var instance))
                {
                    instance.OnDestroy();
                }
            });
            // This is true even when no such service was running, where Android returns false; the
            // stop itself is posted and happens later.
            return true;
        }
    }

    public interface ISharedPreferences : Android.Runtime.IJavaObject
    {
        bool Contains(string key);
        ISharedPreferencesEditor Edit();
        bool GetBoolean(string key, bool defValue);
        int GetInt(string key, int defValue);
        long GetLong(string key, long defValue);
        string GetString(string key, string defValue);
    }

    public interface ISharedPreferencesEditor : Android.Runtime.IJavaObject
    {
        void Apply();
        ISharedPreferencesEditor Clear();
        bool Commit();
        ISharedPreferencesEditor PutBoolean(string key, bool value);
        ISharedPreferencesEditor PutInt(string key, int value);
        ISharedPreferencesEditor PutLong(string key, long value);
        ISharedPreferencesEditor PutString(string key, string value);
        ISharedPreferencesEditor Remove(string key);
    }

    /// <summary>Preferences kept in memory and written to a JSON file on each commit.</summary>
    class SharedPreferences : Java.Lang.Object, ISharedPreferences
    {
        readonly string _path;
        readonly Dictionary<string, JsonElement> _map = new Dictionary<string, JsonElement>();

        public SharedPreferences(string path)
        {
            _path = path;
            if (File.Exists(path))
            {
                _map = JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(path));
            }
        }

        T Get<T>(string key, T defValue)
        {
            lock (_map)
            {
                // Values pass through JSON here, so GetLong on a value put with PutInt succeeds;
                // Android throws ClassCastException when the stored type differs.
                return _map.TryGetValue(key, out var value) ? value.Deserialize<T>() : defValue;
            }
        }

        public bool Contains(string key)
        {
            lock (_map)
            {
                return _map.ContainsKey(key);
            }
        }

        public ISharedPreferencesEditor Edit() => new Editor(this);
        public bool GetBoolean(string key, bool defValue) => Get(key, defValue);
        public int GetInt(string key, int defValue) => Get(key, defValue);
        public long GetLong(string key, long defValue) => Get(key, defValue);
        public string GetString(string key, string defValue) => Get(key, defValue);

        class Editor : Java.Lang.Object, ISharedPreferencesEditor
        {
            readonly SharedPreferences _owner;
            readonly Dictionary<string, object> _changes = new Dictionary<string, object>();
            bool _clear;

            public Editor(SharedPreferences owner)
            {
                _owner = owner;
            }

            ISharedPreferencesEditor Put(string key, object value)
            {
                _changes[key] = value;
                return this;
            }

            public ISharedPreferencesEditor PutBoolean(string key, bool value) => Put(key, value);
            public ISharedPreferencesEditor PutInt(string key, int value) => Put(key, value);
            public ISharedPreferencesEditor PutLong(string key, long value) => Put(key, value);
            public ISharedPreferencesEditor PutString(string key, string value) => Put(key, value);
            public ISharedPreferencesEditor Remove(string key) => Put(key, null);

            public ISharedPreferencesEditor Clear()
            {
                _clear = true;
                return this;
            }

            /// <summary>
            /// Apply writes to disk at once, as Commit does; Android's apply updates memory
            /// immediately and writes the file in the background.
            /// </summary>
            public void Apply() => Commit();

            public bool Commit()
            {
                var map = _owner._map;
                lock (map)
                {
                    if (_clear)
                    {
                        map.Clear();
                    }
                    foreach (var change in _changes)
                    {
                        if (change.Value == null)
                        {
                            map.Remove(change.Key);
                        }
                        else
                        {
                            map[change.Key] = JsonSerializer.SerializeToElement(change.Value);
                        }
                    }
                    Directory.CreateDirectory(System.IO.Path.GetDirectoryName(_owner._path));
                    File.WriteAllText(_owner._path, JsonSerializer.Serialize(map));
                }
                return true;
            }
        }
    }

    public class Intent : Java.Lang.Object, IParcelable
    {
        public const string ActionView = "android.intent.action.VIEW";
        public const string ActionSend = "android.intent.action.SEND";
        public const string ActionSendto = "android.intent.action.SENDTO";
        public const string ExtraEmail = "android.intent.extra.EMAIL";
        public const string ExtraSubject = "android.intent.extra.SUBJECT";
        public const string ExtraText = "android.intent.extra.TEXT";

        readonly Bundle _extras = new Bundle();

        public Intent()
        {
        }

        public Intent(Context packageContext, Type type)
        {
            ComponentType = type;
        }

        public Intent(string action)
        {
            Action = action;
        }

        public Intent(string action, Android.Net.Uri uri)
        {
            Action = action;
            Data = uri;
        }

        internal Type ComponentType { get; set; }
        public string Action { get; set; }
        public Android.Net.Uri Data { get; set; }
        public ActivityFlags Flags { get; set; }
        public Bundle Extras => _extras;

        public Intent AddFlags(ActivityFlags flags)
        {
            Flags |= flags;
            return this;
        }

        public Intent SetFlags(ActivityFlags flags)
        {
            Flags = flags;
            return this;
        }

        public Intent SetData(Android.Net.Uri data)
        {
            Data = data;
            return this;
        }

        public Intent SetAction(string action)
        {
            Action = action;
            return this;
        }

        public bool HasExtra(string name) => _extras.ContainsKey(name);
        public bool GetBooleanExtra(string name, bool defaultValue) => _extras.GetBoolean(name, defaultValue);
        public int GetIntExtra(string name, int defaultValue) => _extras.GetInt(name, defaultValue);
        public long GetLongExtra(string name, long defaultValue) => _extras.GetLong(name, defaultValue);
        public string GetStringExtra(string name) => _extras.GetString(name);
        public string[] GetStringArrayExtra(string name) => _extras.GetStringArray(name);
        public Java.Lang.Object GetParcelableExtra(string name) => _extras.GetParcelable(name);

        public Intent PutExtra(string name, bool value)
        {
            _extras.PutBoolean(name, value);
            return this;
        }

        public Intent PutExtra(string name, int value)
        {
            _extras.PutInt(name, value);
            return this;
        }

        public Intent PutExtra(string name, long value)
        {
            _extras.PutLong(name, value);
            return this;
        }

        public Intent PutExtra(string name, string value)
        {
            _extras.PutString(name, value);
            return this;
        }

        public Intent PutExtra(string name, string[] value)
        {
            _extras.PutStringArray(name, value);
            return this;
        }

        public Intent PutExtra(string name, IParcelable value)
        {
            _extras.PutParcelable(name, value);
            return this;
        }

        public Intent PutExtras(Bundle extras)
        {
            foreach (var pair in extras.Map)
            {
                _extras.Map[pair.Key] = pair.Value;
            }
            return this;
        }

        /// <summary>Web, mail and store links and the installed apps' schemes have a handler on the stand-in phone.</summary>
        public ComponentName ResolveActivity(PackageManager pm)
        {
            return pm.ResolveActivity(this, 0) != null ? new ComponentName() : null;
        }

        public int DescribeContents() => 0;

        /// <summary>
        /// Nothing is written here; Android parcels the action, data, flags and extras.
        /// </summary>
        public void WriteToParcel(Parcel dest, ParcelableWriteFlags flags)
        {
        }

        internal string Describe()
        {
            var extras = string.Join(", ", _extras.Map.Select(p => p.Key + "=" + (p.Value is string[] a ? "[" + string.Join(",", a) + "]" : p.Value)));
            return (Action ?? ComponentType?.FullName ?? "(no action)") + (Data != null ? " " + Data : "") + (extras.Length > 0 ? " {" + extras + "}" : "");
        }
    }

    public class ComponentName : Java.Lang.Object
    {
    }

    public class IntentSender : Java.Lang.Object
    {
        internal Intent Intent { get; set; }
    }
}

namespace Android.Content.PM
{
    public class PackageInfo : Java.Lang.Object
    {
        public int VersionCode { get; set; }
        public string VersionName { get; set; }
    }

    [Flags]
    public enum PackageInfoFlags
    {
        Activities = 1,
        MetaData = 128,
    }

    public enum ScreenOrientation
    {
        Unspecified = -1,
        Landscape = 0,
        Portrait = 1,
    }

    public class ResolveInfo : Java.Lang.Object
    {
    }

    public abstract class PackageManager : Java.Lang.Object
    {
        public abstract PackageInfo GetPackageInfo(string packageName, PackageInfoFlags flags);
        public abstract ResolveInfo ResolveActivity(Intent intent, PackageInfoFlags flags);

        public class NameNotFoundException : AndroidException
        {
            public NameNotFoundException(string name) : base(name)
            {
            }
        }
    }

    /// <summary>
    /// The app's package: version from the app assembly (name = version, code = revision). Other apps
    /// installed on the device are named by their URL schemes in BRIROLIN_INSTALLED_APPS (a,b).
    /// </summary>
    class AppPackageManager : PackageManager
    {
        static readonly string[] InstalledSchemes = (System.Environment.GetEnvironmentVariable("BRIROLIN_INSTALLED_APPS") ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);

        /// <summary>
        /// Any package name gives the app's own version here; Android throws NameNotFoundException
        /// for a package that is not installed.
        /// </summary>
        public override PackageInfo GetPackageInfo(string packageName, PackageInfoFlags flags)
        {
            var version = Platform.AppAssembly.GetName().Version;
            return new PackageInfo { VersionName = version.Major + "." + version.Minor + "." + version.Build, VersionCode = version.Revision };
        }

        public override ResolveInfo ResolveActivity(Intent intent, PackageInfoFlags flags)
        {
            if (intent.ComponentType != null)
            {
                return new ResolveInfo();
            }
            var scheme = intent.Data?.ToString().Split(':')[0];
            return scheme == "http" || scheme == "https" || scheme == "mailto" || scheme == "market" || InstalledSchemes.Contains(scheme)
                ? new ResolveInfo() : null;
        }
    }
}

namespace Android.Content.Res
{
    public sealed class AssetManager : Java.Lang.Object
    {
        internal static readonly AssetManager Instance = new AssetManager();

        public Stream Open(string fileName)
        {
            var path = System.IO.Path.Combine(Platform.Res.AssetsDir, fileName);
            if (!System.IO.File.Exists(path))
            {
                throw new Java.IO.IOException(fileName);
            }
            return System.IO.File.OpenRead(path);
        }
    }

    public class ColorStateList : Java.Lang.Object
    {
        public ColorStateList(int color)
        {
            DefaultColor = color;
        }

        public int DefaultColor { get; }
    }

    public enum Orientation
    {
        Undefined = 0,
        Portrait = 1,
        Landscape = 2,
    }

    [Flags]
    public enum ScreenLayout
    {
        SizeNormal = 2,
        SizeLarge = 3,
        SizeMask = 15,
    }

    public sealed class Configuration : Java.Lang.Object
    {
        public Orientation Orientation { get; set; } = Orientation.Portrait;
        public ScreenLayout ScreenLayout { get; set; } = ScreenLayout.SizeNormal;
    }

    public class Resources : Java.Lang.Object
    {
        public Configuration Configuration { get; } = new Configuration();
        /// <summary>
        /// These metrics are fixed, with density 1, so GetDimension returns values unscaled; a
        /// device reports its own density and screen size.
        /// </summary>
        public DisplayMetrics DisplayMetrics { get; } = new DisplayMetrics { Density = 1, WidthPixels = 1080, HeightPixels = 1920 };

        public bool GetBoolean(int id) => Platform.Res.Raw(id).Trim() == "true";
        public int GetInteger(int id) => int.Parse(Platform.Res.Raw(id));
        public Color GetColor(int id) => new Color(ResourceTable.ParseColor(Platform.Res.Raw(id)));
        /// <summary>
        /// A resource that is not a plain colour, such as a selector, gets default colour 0 here;
        /// Android builds the state list from the selector XML.
        /// </summary>
        public ColorStateList GetColorStateList(int id) => new ColorStateList(Platform.Res.KindOf(id) == "color" ? GetColor(id) : 0);
        public float GetDimension(int id) => ResourceTable.ParseDimension(Platform.Res.Raw(id)) * DisplayMetrics.Density;
        public int GetDimensionPixelSize(int id) => (int)Math.Round(GetDimension(id));
        public Drawable GetDrawable(int id) => new ResourceDrawable(id);
        public string GetString(int id) => Platform.Res.GetString(id);
        public string GetString(int id, params Java.Lang.Object[] formatArgs) => ResourceTable.Format(Platform.Res.GetString(id), formatArgs);
        public string[] GetStringArray(int id) => Platform.Res.GetStringArray(id);
        public string GetQuantityString(int id, int quantity, params Java.Lang.Object[] formatArgs) => Platform.Res.GetQuantityString(id, quantity, formatArgs);

        public int GetIdentifier(string name, string defType, string defPackage)
        {
            return Platform.Res.IdOf(defType, name);
        }

        public string GetResourceName(int resid)
        {
            var name = Platform.Res.NameOf(resid);
            if (name == null)
            {
                throw new NotFoundException("Unable to find resource ID #0x" + resid.ToString("x"));
            }
            return Platform.AppAssembly.GetName().Name.ToLowerInvariant() + ":" + Platform.Res.KindOf(resid) + "/" + name;
        }

        public class NotFoundException : AndroidException
        {
            public NotFoundException(string message) : base(message)
            {
            }
        }

        public sealed class Theme : Java.Lang.Object
        {
            internal int Id { get; set; }

            /// <summary>Theme attributes resolve to the colour resource of the same name.</summary>
            public bool ResolveAttribute(int resid, TypedValue outValue, bool resolveRefs)
            {
                var name = Platform.Res.NameOf(resid);
                var color = name == null ? 0 : Platform.Res.IdOf("color", name);
                if (color == 0)
                {
                    return false;
                }
                outValue.Data = ResourceTable.ParseColor(Platform.Res.Raw(color));
                outValue.ResourceId = color;
                return true;
            }
        }
    }

    /// <summary>Styled attributes read from the XML element a view was inflated from.</summary>
    public class TypedArray : Java.Lang.Object
    {
        readonly XmlAttributeSet _set;
        readonly int[] _attrs;

        internal TypedArray(XmlAttributeSet set, int[] attrs)
        {
            _set = set;
            _attrs = attrs;
        }

        string Raw(int index)
        {
            if (_set == null || index < 0 || index >= _attrs.Length)
            {
                return null;
            }
            var name = Platform.Res.NameOf(_attrs[index]);
            return name == null ? null : Platform.Res.Resolve(_set.Get(name));
        }

        public Color GetColor(int index, int defValue)
        {
            var raw = Raw(index);
            return new Color(raw != null && raw.StartsWith("#") ? ResourceTable.ParseColor(raw) : defValue);
        }

        public int GetDimensionPixelSize(int index, int defValue)
        {
            var raw = Raw(index);
            // The value is truncated and not scaled by Density, unlike
            // Resources.GetDimensionPixelSize above; Android scales by density and rounds.
            return raw == null ? defValue : (int)ResourceTable.ParseDimension(raw);
        }

        public void Recycle()
        {
        }
    }
}
