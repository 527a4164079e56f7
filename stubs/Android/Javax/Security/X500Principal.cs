// Stand-in for Javax.Security.Auth.X500.X500Principal (Mono.Android).
namespace Javax.Security.Auth.X500
{
    public sealed class X500Principal : Java.Lang.Object
    {
        /// <summary>
        /// Keeps the name unparsed; Java throws IllegalArgumentException for a malformed
        /// distinguished name.
        /// </summary>
        public X500Principal(string name)
        {
            Name = name;
        }

        public string Name { get; }
    }
}
