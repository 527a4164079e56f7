// Stand-in for small Java.Lang classes of Mono.Android: Class, IRunnable/Runnable, JavaSystem, Math, Enum, Number.
using System;
using Android.Runtime;

namespace Java.Lang
{
    public sealed class Class : Object
    {
        Class(Type type)
        {
            Type = type;
        }

        /// <summary>The .NET type this class stands for (what the host instantiates).</summary>
        public Type Type { get; }

        /// <summary>
        /// Gives the .NET full type name, not the Java class name that Mono.Android returns.
        /// </summary>
        public string Name => Type.FullName;

        public static Class FromType(Type type)
        {
            return new Class(type);
        }
    }

    public interface IRunnable : IJavaObject
    {
        void Run();
    }

    public class Runnable : Object, IRunnable
    {
        readonly Action _action;

        public Runnable(Action action)
        {
            _action = action;
        }

        public virtual void Run()
        {
            _action?.Invoke();
        }
    }

    public static class JavaSystem
    {
        public static long CurrentTimeMillis()
        {
            return DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
        }
    }

    public static class Math
    {
        public static double Hypot(double x, double y)
        {
            return System.Math.Sqrt(x * x + y * y);
        }
    }

    public abstract class Enum : Object
    {
    }

    public abstract class Number : Object
    {
    }
}
