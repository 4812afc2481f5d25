namespace Eltatra.Models
{
    /// <summary>
    /// Facility contact in a facility report.
    /// </summary>
    public class PublicFacilityContactModel : FacilityContactModel
    {
    }
}
