namespace Eltatra.Models
{
    /// <summary>
    /// Site address of a facility in a facility report.
    /// </summary>
    public class PublicFacilitySiteAddressModel : FacilityAddressModel
    {
    }
}
