namespace Eltatra.Models
{
    /// <summary>
    /// reference list model. Describes whether the emissions unit is capable of operation.
    /// </summary>
	public class EpaEmissionUnitStatus : EpaBaseObject
	{
	}
}
