// Stand-in for Android.Runtime.IJavaObject (Mono.Android).
using System;

namespace Android.Runtime
{
    public interface IJavaObject : IDisposable
    {
        IntPtr Handle { get; }
    }
}
