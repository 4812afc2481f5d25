namespace Eltatra.Models
{
    /// <summary>
    /// reference list model. Equipment's status as of January 2005. 
    /// A = Operating
    /// O = Out of Service
    /// P = Planned
    /// S = Shutdown
    /// T = Temporary (relocated)
    /// U = Construction
    /// V = Operating but cannot be matched to permit(s)
    /// W = Out of Service for entire period, but cannot be matched to permit(s)
    /// </summary>
	public class EpaControlDeviceStatus : EpaBaseObject
	{
	}
}
