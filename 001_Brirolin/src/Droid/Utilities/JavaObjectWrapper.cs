/*
 * Boxes any managed value in a Java object so loaders can return it.
 */
namespace Brirolin.Droid.Utilities
{
    public class JavaObjectWrapper<T> : Java.Lang.Object
    {
        public T Obj { get; set; }
    }
}
