namespace Eltatra.Models
{
    /// <summary>
    /// Facility copy that belongs to one facility report (P_FAC_SITE).
    /// </summary>
    public class PublicFacilityModel : FacilityModel
    {
    }
}
