namespace Eltatra.Models
{
    /// <summary>
    /// Pollutant emission of a facility report's process (P_RPT_PRD_EMIS).
    /// </summary>
    public class PublicEmission : Emission
    {
    }
}
