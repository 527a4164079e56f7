// Stand-in for Java.Lang.Object (Mono.Android): the base of every Java-side type; it can carry a .NET value.
using System;
using System.Threading;
using Android.Runtime;

namespace Java.Lang
{
    public class Object : IJavaObject, IDisposable
    {
        static long _nextHandle;
        /// <summary>
        /// The handle is a process-wide counter, not a JNI reference as in Mono.Android; as there,
        /// Handle reads zero after Dispose.
        /// </summary>
        readonly IntPtr _handle = new IntPtr(Interlocked.Increment(ref _nextHandle));

        public Object()
        {
        }

        internal object Value { get; set; }

        public IntPtr Handle => IsDisposed ? IntPtr.Zero : _handle;

        public bool IsDisposed { get; private set; }

        public void Dispose()
        {
            Dispose(true);
        }

        protected virtual void Dispose(bool disposing)
        {
            IsDisposed = true;
        }

        public override string ToString()
        {
            return Value != null ? Value.ToString() : base.ToString();
        }

        public override bool Equals(object obj)
        {
            if (Value != null && obj is Object other)
            {
                return Equals(Value, other.Value);
            }
            return base.Equals(obj);
        }

        public override int GetHashCode()
        {
            return Value != null ? Value.GetHashCode() : base.GetHashCode();
        }

        /// <summary>
        /// Gives a plain Object holding the int, where Mono.Android's conversion makes a
        /// Java.Lang.Integer.
        /// </summary>
        public static implicit operator Object(int value)
        {
            return new Object { Value = value };
        }

        public static implicit operator Object(string value)
        {
            return value == null ? null : new String(value);
        }

        public static explicit operator string(Object value)
        {
            return value?.ToString();
        }

        public static explicit operator int(Object value)
        {
            return Convert.ToInt32(value.Value);
        }

        public static explicit operator float(Object value)
        {
            return Convert.ToSingle(value.Value);
        }

        public static explicit operator double(Object value)
        {
            return Convert.ToDouble(value.Value);
        }
    }
}
