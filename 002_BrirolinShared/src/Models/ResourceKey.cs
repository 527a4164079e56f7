namespace Brirolin.Shared.Models
{
    /// <summary>
    /// Wraps a single resource key string.
    /// </summary>
    public class ResourceKey
    {
        public string ResourceKeyString { get; set; }
    }
}
