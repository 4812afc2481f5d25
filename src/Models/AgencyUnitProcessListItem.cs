namespace Eltatra.Models
{
    /// <summary>
    /// Unit process list row of the agency inventory (M_UNIT_PROC).
    /// </summary>
    public class AgencyUnitProcessListItem : UnitProcessListItem
    {
    }
}
