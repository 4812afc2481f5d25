namespace Eltatra.Models
{
    /// <summary>
    /// reference list model. Reference point selected by the state for the physical location of the facility.
    /// </summary>
	public class EpaFacilityGeoReferencePoint : EpaBaseObject
	{
	}
}
