namespace Eltatra.Models
{
    /// <summary>
    /// reference list model. Uses the EIS uom list by default.
    /// </summary>
	public class EpaReleasePointUom : EpaBaseObject
	{
	}
}
