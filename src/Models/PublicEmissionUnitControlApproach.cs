namespace Eltatra.Models
{
    /// <summary>
    /// Control approach of an emission unit in a facility report.
    /// </summary>
    public class PublicEmissionUnitControlApproach : EmissionUnitControlApproach
    {
    }
}
