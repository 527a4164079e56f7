// Stand-in for Android.OS: bundles, parcels, binders, build info and the main-thread Handler.
using System;
using System.Collections.Generic;
using AndroidStandIn;

namespace Android.OS
{
    public class BaseBundle : Java.Lang.Object
    {
        internal readonly Dictionary<string, object> Map = new Dictionary<string, object>();

        T Get<T>(string key, T defaultValue)
        {
            return Map.TryGetValue(key, out var value) && value is T typed ? typed : defaultValue;
        }

        public void Clear() => Map.Clear();
        public bool ContainsKey(string key) => Map.ContainsKey(key);
        public bool GetBoolean(string key) => Get(key, false);
        public bool GetBoolean(string key, bool defaultValue) => Get(key, defaultValue);
        public int GetInt(string key) => Get(key, 0);
        public int GetInt(string key, int defaultValue) => Get(key, defaultValue);
        public long GetLong(string key, long defaultValue) => Get(key, defaultValue);
        public string GetString(string key) => Get<string>(key, null);
        public string GetString(string key, string defaultValue) => Get(key, defaultValue);
        public string[] GetStringArray(string key) => Get<string[]>(key, null);
        public void PutBoolean(string key, bool value) => Map[key] = value;
        public void PutInt(string key, int value) => Map[key] = value;
        public void PutLong(string key, long value) => Map[key] = value;
        public void PutString(string key, string value) => Map[key] = value;
        public void PutStringArray(string key, string[] value) => Map[key] = value;
    }

    public sealed class Bundle : BaseBundle, IParcelable
    {
        public Bundle()
        {
        }

        public Bundle(Bundle other)
        {
            foreach (var pair in other.Map)
            {
                Map[pair.Key] = pair.Value;
            }
        }

        public void PutBundle(string key, Bundle value) => Map[key] = value;
        public Bundle GetBundle(string key) => Map.TryGetValue(key, out var value) ? value as Bundle : null;
        public void PutParcelable(string key, IParcelable value) => Map[key] = value;
        public Java.Lang.Object GetParcelable(string key) => Map.TryGetValue(key, out var value) ? value as Java.Lang.Object : null;
        public int DescribeContents() => 0;

        /// <summary>
        /// Writes nothing, so the bundle's entries never reach the parcel; Android's Bundle writes
        /// all of them.
        /// </summary>
        public void WriteToParcel(Parcel dest, ParcelableWriteFlags flags)
        {
        }
    }

    public interface IBinder : Android.Runtime.IJavaObject
    {
    }

    public class Binder : Java.Lang.Object, IBinder
    {
    }

    public interface IParcelable : Android.Runtime.IJavaObject
    {
        int DescribeContents();
        void WriteToParcel(Parcel dest, ParcelableWriteFlags flags);
    }

    public interface IParcelableCreator : Android.Runtime.IJavaObject
    {
        Java.Lang.Object CreateFromParcel(Parcel source);
        Java.Lang.Object[] NewArray(int size);
    }

    [Flags]
    public enum ParcelableWriteFlags
    {
        None = 0,
        ReturnValue = 1,
    }

    public sealed class Parcel : Java.Lang.Object
    {
        readonly Queue<int> _ints = new Queue<int>();

        public int ReadInt() => _ints.Count > 0 ? _ints.Dequeue() : 0;
        public void WriteInt(int value) => _ints.Enqueue(value);
    }

    public enum BuildVersionCodes
    {
        JellyBeanMr1 = 17,
        JellyBeanMr2 = 18,
        Lollipop = 21,
        M = 23,
        N = 24,
        O = 26,
        P = 28,
    }

    /// <summary>
    /// Fixed values: this always reports Android 9 (API 28) on one model, while Android's Build
    /// reports the running device.
    /// </summary>
    public class Build : Java.Lang.Object
    {
        public static string Model => "Stand-in phone";
        public static string Manufacturer => "Stand-in";

        public class VERSION : Java.Lang.Object
        {
            public static BuildVersionCodes SdkInt => BuildVersionCodes.P;
            public static string Release => "9";
        }
    }

    /// <summary>Runs work on the main thread's loop.</summary>
    public class Handler : Java.Lang.Object
    {
        /// <summary>
        /// Always queues on the main loop, whatever thread made the handler; Android's
        /// parameterless Handler uses the creating thread's looper and throws if that thread has
        /// none.
        /// </summary>
        public bool Post(Action action)
        {
            Platform.Post(action);
            return true;
        }

        public bool PostDelayed(Action action, long delayMillis)
        {
            Platform.PostDelayed(action, delayMillis);
            return true;
        }
    }
}
