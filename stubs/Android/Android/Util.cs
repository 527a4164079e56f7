// Stand-in for Android.Util: logging (to stderr when BRIROLIN_LOG is set), Base64, metrics.
using System;
using Android.Runtime;

namespace Android.Util
{
    public class AndroidException : Java.Lang.Exception
    {
        public AndroidException(string message) : base(message)
        {
        }
    }

    [Flags]
    public enum Base64Flags
    {
        Default = 0,
        NoPadding = 1,
        NoWrap = 2,
    }

    public static class Base64
    {
        public static byte[] Decode(string str, Base64Flags flags) => Convert.FromBase64String(str.Trim());
        public static string EncodeToString(byte[] input, Base64Flags flags) => Convert.ToBase64String(input);
    }

    public enum ComplexUnitType
    {
        Px = 0,
        Dip = 1,
        Sp = 2,
    }

    public class DisplayMetrics : Java.Lang.Object
    {
        public float Density { get; set; }
        public int HeightPixels { get; set; }
        public int WidthPixels { get; set; }
    }

    public interface IAttributeSet : IJavaObject
    {
    }

    public enum LogPriority
    {
        Verbose = 2,
        Debug = 3,
        Info = 4,
        Warn = 5,
        Error = 6,
    }

    public static class Log
    {
        static readonly bool Enabled = Environment.GetEnvironmentVariable("BRIROLIN_LOG") != null;

        public static void WriteLine(LogPriority priority, string tag, string msg)
        {
            if (Enabled)
            {
                Console.Error.WriteLine(priority.ToString()[0] + "/" + tag + ": " + msg);
            }
        }

        public static int Debug(string tag, string msg)
        {
            WriteLine(LogPriority.Debug, tag, msg);
            return 0;
        }

        public static int Debug(string tag, string format, params object[] args) => Debug(tag, string.Format(format, args));

        public static int Error(string tag, string msg)
        {
            WriteLine(LogPriority.Error, tag, msg);
            return 0;
        }

        public static int Info(string tag, string msg)
        {
            WriteLine(LogPriority.Info, tag, msg);
            return 0;
        }

        public static int Warn(string tag, string msg)
        {
            WriteLine(LogPriority.Warn, tag, msg);
            return 0;
        }

        public static int Warn(string tag, string format, params object[] args) => Warn(tag, string.Format(format, args));
    }

    public class Size : Java.Lang.Object
    {
        public Size(int width, int height)
        {
            Width = width;
            Height = height;
        }

        public int Width { get; }
        public int Height { get; }
    }

    public class TypedValue : Java.Lang.Object
    {
        public int Data { get; set; }
        public int ResourceId { get; set; }

        public static float ApplyDimension(ComplexUnitType unit, float value, DisplayMetrics metrics)
        {
            return unit == ComplexUnitType.Px ? value : value * metrics.Density;
        }
    }
}
