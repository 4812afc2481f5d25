namespace Eltatra.Models
{
    /// <summary>
    /// Contact method of a facility contact in a facility report.
    /// </summary>
    public class PublicFacilityContactMethod : FacilityContactMethodModel
    {
    }
}
