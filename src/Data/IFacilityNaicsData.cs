namespace Eltatra.Data
{
    /// <summary>
    /// Data interface for the NAICS codes of a facility.
    /// </summary>
    public interface IFacilityNaicsData : INaicsData
    {
    }
}
