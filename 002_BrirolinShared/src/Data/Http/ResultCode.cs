namespace Brirolin.Shared.Data.Http
{
    /// <summary>
    /// Result codes of the remote record service: -1 is no result, 11 and 12 are token errors.
    /// </summary>
    public enum ResultCode
    {
        MissingArguments = -1,
        InvalidToken = 11,
        ExpiredToken = 12
    }
}
