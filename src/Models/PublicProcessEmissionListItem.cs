namespace Eltatra.Models
{
    /// <summary>
    /// Process emission list row of a facility report (P_RPT_PRD).
    /// </summary>
    public class PublicProcessEmissionListItem : ProcessEmissionListItem
    {
    }
}
