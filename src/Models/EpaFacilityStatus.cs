namespace Eltatra.Models
{
    /// <summary>
    /// reference list model. Facility's status as of January 2005.
    /// A = Operating
    /// O = Out of Service
    /// M = Permit pending
    /// P = Planned
    /// S = Shutdown
    /// T = Temporarily out of service
    /// X = Construction
    /// </summary>
	public class EpaFacilityStatus : EpaBaseObject
	{
	}
}
