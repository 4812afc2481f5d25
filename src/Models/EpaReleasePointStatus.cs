namespace Eltatra.Models
{
    /// <summary>
    /// reference list model. Release Point's status as of January 2005.
    /// A = Operating
    /// O = Out of Service
    /// P = Planned
    /// S = Shutdown
    /// T = Temporarily inactive
    /// U = Construction
    /// V = Temporarily inactive but cannot be matched to permit(s)
    /// </summary>
	public class EpaReleasePointStatus : EpaBaseObject
	{
	}
}
