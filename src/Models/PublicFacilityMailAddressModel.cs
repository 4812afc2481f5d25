namespace Eltatra.Models
{
    /// <summary>
    /// Mailing address of a facility in a facility report.
    /// </summary>
    public class PublicFacilityMailAddressModel : FacilityAddressModel
    {
    }
}
