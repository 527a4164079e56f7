namespace Brirolin.Shared.Data.Sql
{
    /// <summary>
    /// The RpData JSON of a recording row.
    /// </summary>
    public class RpDataResult
    {
        public string RpData { get; set; }
    }
}
