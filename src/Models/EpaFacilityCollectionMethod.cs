namespace Eltatra.Models
{
    /// <summary>
    /// reference list model. Collection method refers to the method that the state agency
    /// uses to obtain the emissions estimates.
    /// </summary>
	public class EpaFacilityCollectionMethod : EpaBaseObject
	{
	}
}
