using System;
using System.Linq;
using System.Net;

namespace Brirolin.Shared.Utilities
{
    /// <summary>
    /// Reads the programme id from an on-demand media location: the value of its "programme" or
    /// "programme_id" query parameter, otherwise the last segment of its path.
    /// </summary>
    public class DeepLinkProgrammeIdParser : IDeepLinkProgrammeIdParser
    {
        public string GetProgrammeId(string mediaLocation)
        {
            if (string.IsNullOrWhiteSpace(mediaLocation))
            {
                return null;
            }

            var parts = mediaLocation.Trim().Split(new[] { '?' }, 2);
            if (parts.Length == 2)
            {
                foreach (var pair in parts[1].Split('&', '#').Select(p => p.Split(new[] { '=' }, 2)))
                {
                    if (pair.Length == 2 && (pair[0] == "programme" || pair[0] == "programme_id"))
                    {
                        return WebUtility.UrlDecode(pair[1]);
                    }
                }
            }

            var segment = parts[0].TrimEnd('/').Split('/').Last();
            return WebUtility.UrlDecode(segment);
        }
    }
}
