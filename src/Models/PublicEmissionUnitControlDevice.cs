namespace Eltatra.Models
{
    /// <summary>
    /// Control device under an emission unit's control approach in a facility report.
    /// </summary>
    public class PublicEmissionUnitControlDevice : EntityControlDevice
    {
    }
}
