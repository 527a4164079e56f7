/*
 * IsMatch checks the prefix ignoring case, splits at the first "::", compares the rest with each
 * URN ignoring case, and returns the text between prefix and separator as the uuid.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Brirolin.Shared.Data.Remote.Commands
{
    /// <summary>
    /// Matches SSDP USNs of the form "uuid:&lt;id&gt;::&lt;urn&gt;" against the searched URNs and
    /// yields the uuid of a match.
    /// </summary>
    public class UsnMatcher
    {
        private const string UuidPrefix = "uuid:";
        private const string Separator = "::";

        public UsnMatcher(IList<string> urns)
        {
            Urns = urns ?? new List<string>();
        }

        public IEnumerable<string> Urns { get; }

        public bool IsMatch(string usn, out string uuid)
        {
            uuid = null;
            if (string.IsNullOrWhiteSpace(usn) || !usn.StartsWith(UuidPrefix, StringComparison.OrdinalIgnoreCase))
                return false;

            var separator = usn.IndexOf(Separator, StringComparison.Ordinal);
            // Rejects a missing separator (-1) and an empty id: in "uuid:::urn" the separator sits
            // at 5, the prefix length.
            if (separator <= UuidPrefix.Length)
                return false;

            // Example: "uuid:abc::urn:x:device:1" gives urn "urn:x:device:1".
            var urn = usn.Substring(separator + Separator.Length);
            if (!Urns.Any(u => string.Equals(u, urn, StringComparison.OrdinalIgnoreCase)))
                return false;

            // For that example the uuid is "abc"; it stays null on every false return.
            uuid = usn.Substring(UuidPrefix.Length, separator - UuidPrefix.Length);
            return true;
        }
    }
}
