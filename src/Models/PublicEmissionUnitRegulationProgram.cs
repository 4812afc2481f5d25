namespace Eltatra.Models
{
    /// <summary>
    /// Regulation program of an emission unit in a facility report.
    /// </summary>
    public class PublicEmissionUnitRegulationProgram : EmissionUnitRegulationProgram
    {
    }
}
