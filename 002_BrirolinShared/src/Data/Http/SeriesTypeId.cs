namespace Brirolin.Shared.Data.Http
{
    /// <summary>
    /// Repeat value of a reservation that records the whole series.
    /// </summary>
    public enum SeriesTypeId
    {
        Series = 4
    }
}
