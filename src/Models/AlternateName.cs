using System;

namespace Eltatra.Models
{
    /// <summary>
    /// Other name a facility is known by in a program system.
    /// </summary>
    public class AlternateName : BaseIdentityModel
    {
        public virtual int FacilityId { get; set; }
        public virtual string Name { get; set; }
        public virtual string ProgramSystemCode { get; set; }
        public virtual string NameType { get; set; }
        public virtual DateTime? EffectiveDate { get; set; }
    }
}
