namespace Eltatra.Models
{
    /// <summary>
    /// Process emission list row of the agency inventory (M_RPT_PRD).
    /// </summary>
    public class AgencyProcessEmissionListItem : ProcessEmissionListItem
    {
    }
}
