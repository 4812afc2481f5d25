namespace Eltatra.Models
{
    /// <summary>
    /// Unit process list row of a facility report (P_UNIT_PROC).
    /// </summary>
    public class PublicUnitProcessListItem : UnitProcessListItem
    {
    }
}
