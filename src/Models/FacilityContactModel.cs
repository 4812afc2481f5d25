namespace Eltatra.Models
{
    /// <summary>
    /// A named contact person of a facility, one per contact type.
    /// </summary>
    public abstract class FacilityContactModel : BaseIdentityModel
    {
        public virtual int FacilityId { get; set; }
        public virtual FacilityContactType Type { get; set; }
        public virtual string Name { get; set; }
        public virtual int Index { get; set; }
    }
}
