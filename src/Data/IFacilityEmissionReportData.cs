namespace Eltatra.Data
{
    /// <summary>
    /// Data interface for facility emission reports; the generic base members do all the work.
    /// </summary>
    public interface IFacilityEmissionReportData : IBaseData
    {
    }
}
