// Stand-in for Java.IO.File, Java.IO.ISerializable and Java.IO.IOException (Mono.Android).
using Android.Runtime;

namespace Java.IO
{
    public interface ISerializable : IJavaObject
    {
    }

    public class File : Java.Lang.Object
    {
        public File(string path)
        {
            AbsolutePath = System.IO.Path.GetFullPath(path);
        }

        public File(File parent, string child) : this(System.IO.Path.Combine(parent.AbsolutePath, child))
        {
        }

        public string AbsolutePath { get; }

        /// <summary>
        /// Gives the full path here, where Java's getPath keeps the path as it was given.
        /// </summary>
        public string Path => AbsolutePath;

        public bool Exists()
        {
            return System.IO.File.Exists(AbsolutePath) || System.IO.Directory.Exists(AbsolutePath);
        }

        /// <summary>
        /// Returns true for a directory that already exists, where Java's mkdirs returns false.
        /// </summary>
        public bool Mkdirs()
        {
            return System.IO.Directory.CreateDirectory(AbsolutePath).Exists;
        }

        public override string ToString()
        {
            return AbsolutePath;
        }
    }

    public class IOException : Java.Lang.Exception
    {
        public IOException()
        {
        }

        public IOException(string message) : base(message)
        {
        }

        public IOException(string message, System.Exception inner) : base(message, inner)
        {
        }
    }
}
