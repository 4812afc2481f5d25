namespace Eltatra.Models
{
    /// <summary>
    /// management version of a EIS physical location address.
    /// </summary>
	public class ManagmentFacilitySiteAddressModel : FacilityAddressModel
	{
	}
}
