namespace Eltatra.Models
{
    /// <summary>
    /// Share of a unit process's emissions sent to a release point in a facility report.
    /// </summary>
    public class PublicUnitProcessReleasePoint : UnitProcessReleasePoint
    {
    }
}
