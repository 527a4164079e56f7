// Stand-in for Java.Interop (Mono.Android): JavaCast and ExportFieldAttribute.
using System;
using Android.Runtime;

namespace Java.Interop
{
    public static class JavaObjectExtensions
    {
        /// <summary>
        /// This is only a .NET type test, where Mono.Android's JavaCast checks the Java-side type.
        /// </summary>
        public static TResult JavaCast<TResult>(this IJavaObject instance) where TResult : class, IJavaObject
        {
            if (instance == null)
            {
                return null;
            }
            return instance as TResult ?? throw new InvalidCastException($"Unable to convert instance of type '{instance.GetType().FullName}' to type '{typeof(TResult).FullName}'.");
        }
    }

    [AttributeUsage(AttributeTargets.Method)]
    public sealed class ExportFieldAttribute : Attribute
    {
        public ExportFieldAttribute(string name)
        {
            Name = name;
        }

        public string Name { get; }
    }
}
