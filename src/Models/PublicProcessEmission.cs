namespace Eltatra.Models
{
    /// <summary>
    /// Reporting period of a unit process in a facility report (P_RPT_PRD).
    /// </summary>
    public class PublicProcessEmission : ProcessEmission
    {
    }
}
