namespace Eltatra.Models
{
    /// <summary>
    /// Emission unit list row of the agency inventory (M_EMIS_UNIT).
    /// </summary>
    public class AgencyEmissionUnitListItem : EmissionUnitListItem
    {
    }
}
