namespace Eltatra.Models
{
    /// <summary>
    /// reference list model. Facility categories.
    /// </summary>
    public class EpaFacilityCategory : EpaBaseObject
    {
        public virtual string Name { get; set; }
    }
}
