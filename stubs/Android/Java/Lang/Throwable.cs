// Stand-in for Java.Lang.Throwable and the Java exception classes of Mono.Android.
using System;
using Android.Runtime;

namespace Java.Lang
{
    public class Throwable : System.Exception, IJavaObject
    {
        /// <summary>
        /// The handle comes from a separate counter object, not from a Java exception instance as
        /// in Mono.Android.
        /// </summary>
        readonly Object _peer = new Object();

        public Throwable()
        {
        }

        public Throwable(string message) : base(message)
        {
        }

        public Throwable(string message, System.Exception inner) : base(message, inner)
        {
        }

        public IntPtr Handle => _peer.Handle;

        public void Dispose()
        {
            _peer.Dispose();
        }
    }

    public class Exception : Throwable
    {
        public Exception()
        {
        }

        public Exception(string message) : base(message)
        {
        }

        public Exception(string message, System.Exception inner) : base(message, inner)
        {
        }
    }

    public class RuntimeException : Exception
    {
        public RuntimeException()
        {
        }

        public RuntimeException(string message) : base(message)
        {
        }
    }

    public class ClassCastException : RuntimeException
    {
        public ClassCastException(string message) : base(message)
        {
        }
    }
}
