namespace Eltatra.Models
{
    /// <summary>
    /// reference list model. Valid values are those supported by eCHECS (EPA eligibility check system)  
    /// on http://www.epa.gov/region07/programs/itc/echecs.htm
    /// </summary>
	public class EpaFacilityNaics : EpaBaseObject
	{
	}
}
