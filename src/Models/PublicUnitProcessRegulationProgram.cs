namespace Eltatra.Models
{
    /// <summary>
    /// Regulation program of a unit process in a facility report.
    /// </summary>
    public class PublicUnitProcessRegulationProgram : UnitProcessRegulationProgram
    {
    }
}
