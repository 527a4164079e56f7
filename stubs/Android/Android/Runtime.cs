// Stand-in for Mono.Android's Android.Runtime (JNI glue), Android.Resource (framework R) and
// Android.Annotation.
using System;

namespace Android.Runtime
{
    public enum JniHandleOwnership
    {
        DoNotTransfer = 0,
        TransferLocalRef = 1,
        TransferGlobalRef = 2,
    }

    [AttributeUsage(AttributeTargets.All, AllowMultiple = false)]
    public sealed class RegisterAttribute : Attribute
    {
        public RegisterAttribute(string name)
        {
            Name = name;
        }

        public string Name { get; }
    }

    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue)]
    public sealed class GeneratedEnumAttribute : Attribute
    {
    }

    public static class Extensions
    {
        public static TResult JavaCast<TResult>(this IJavaObject instance) where TResult : class, IJavaObject
        {
            // Only a managed type cast, so any object that is not already a TResult throws;
            // Mono.Android's JavaCast checks the Java type and can return a new wrapper.
            return instance as TResult ?? throw new InvalidCastException("Unable to convert instance of type '" + instance?.GetType() + "' to type '" + typeof(TResult) + "'.");
        }
    }

    public static class ResourceIdManager
    {
        public static void UpdateIdValues()
        {
        }
    }
}

namespace Android
{
    public sealed class Resource
    {
        public sealed class Color
        {
            public const int Transparent = 17170445;
            public const int White = 17170443;
        }

        public sealed class String
        {
            public const int Cancel = 17039360;
            public const int Ok = 17039370;
        }

        public sealed class Style
        {
            public const int ThemeHoloDialogNoActionBar = 16973937;
        }
    }
}

namespace Android.Annotation
{
    [AttributeUsage(AttributeTargets.All)]
    public sealed class TargetApiAttribute : Attribute
    {
        public int Value { get; set; }
    }
}
