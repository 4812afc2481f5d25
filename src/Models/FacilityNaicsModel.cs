namespace Eltatra.Models
{
    /// <summary>
    /// NAICS code of a facility; IsPrimaryIndicator is 1 for the primary code.
    /// </summary>
    public abstract class FacilityNaicsModel : BaseIdentityModel
    {
        public virtual int FacilityId { get; set; }
        public virtual int IsPrimaryIndicator { get; set; }
        public virtual string Naics { get; set; }
    }
}
