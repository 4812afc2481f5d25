namespace Eltatra.Models
{
    /// <summary>
    /// Regulation program of an agency emission unit (M_EMIS_UNIT_REG_PGM).
    /// </summary>
    public class AgencyEmissionUnitRegulationProgram : EmissionUnitRegulationProgram
    {
    }
}
