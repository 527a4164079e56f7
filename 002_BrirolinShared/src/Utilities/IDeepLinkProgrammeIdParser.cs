namespace Brirolin.Shared.Utilities
{
    /// <summary>
    /// Used by DeepLinkViewModel to interpret a Uri and extract its programme GUID value
    /// - This can be implemented for each platform differently
    /// </summary>
    public interface IDeepLinkProgrammeIdParser
    {
        /// <summary>
        /// Takes the media location string and returns the programme GUID as a string.
        /// </summary>
        string GetProgrammeId(string mediaLocation);
    }
}
