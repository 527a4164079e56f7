// Stand-in for Java.Lang.String and Java.Lang.ICharSequence (Mono.Android).
using System.Collections;
using System.Collections.Generic;
using Android.Runtime;

namespace Java.Lang
{
    public interface ICharSequence : IJavaObject, IEnumerable<char>
    {
    }

    public sealed class String : Object, ICharSequence
    {
        public String(string value)
        {
            Value = value ?? string.Empty;
        }

        public IEnumerator<char> GetEnumerator()
        {
            return ((string)Value).GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
