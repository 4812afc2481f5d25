namespace Eltatra.Models
{
    /// <summary>
    /// reference list model. Horizontal reference datums.
    /// </summary>
    public class EpaFacilityGeodeticRefSystem : EpaBaseObject
    {
    }
}
