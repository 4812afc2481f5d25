namespace Eltatra.Models
{
    /// <summary>
    /// reference list model. Types include stack, fugitive (euf), and slot.
    /// </summary>
	public class EpaReleasePointCategory : EpaBaseObject
	{
	}
}
