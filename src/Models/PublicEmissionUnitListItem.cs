namespace Eltatra.Models
{
    /// <summary>
    /// Emission unit list row of a facility report (P_EMIS_UNIT).
    /// </summary>
    public class PublicEmissionUnitListItem : EmissionUnitListItem
    {
    }
}
