namespace Eltatra.Models
{
    /// <summary>
    /// Control device under a unit process's control approach in a facility report.
    /// </summary>
    public class PublicUnitProcessControlDevice : EntityControlDevice
    {
    }
}
