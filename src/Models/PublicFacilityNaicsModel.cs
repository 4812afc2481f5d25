namespace Eltatra.Models
{
    /// <summary>
    /// NAICS code of a facility in a facility report.
    /// </summary>
    public class PublicFacilityNaicsModel : FacilityNaicsModel
    {
    }
}
