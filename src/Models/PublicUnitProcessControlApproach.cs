namespace Eltatra.Models
{
    /// <summary>
    /// Control approach of a unit process in a facility report.
    /// </summary>
    public class PublicUnitProcessControlApproach : UnitProcessControlApproach
    {
    }
}
