/*
 * Cuts a string at the first occurrence of a marker, dropping the marker and everything after it,
 * and returns the input unchanged when the marker is absent.
 */
namespace Brirolin.Shared.Extensions
{
    public static class StringExtensions
    {
        public static string ChopThisAndAfter(this string instance, string chopPoint)
        {
            // An empty chopPoint is found at index 0, so the result is then an empty string.
            var i = instance.IndexOf(chopPoint);
            if (i != -1)
            {
                return instance.Substring(0, i);
            }

            return instance;
        }
    }
}
