/*
 * Abstract emission unit list row: raw FacilityId, StatusCode and TypeCode sit beside the loaded
 * Facility and the Status and Type lookups.
 */
using System;

namespace Eltatra.Models
{
    /// <summary>
    /// One row of an emission unit list, with its facility.
    /// </summary>
    public abstract class EmissionUnitListItem : BaseIdentityModel
    {
        public virtual string Identifier { get; set; }
        public virtual string Description { get; set; }
        public virtual int FacilityId { get; set; }
        public virtual FacilityModel Facility { get; set; }
        public virtual string StatusCode { get; set; }
        /// <summary>
        /// ProcessEmissionListItem.IsOperational reads this .Value when StatusCode is OP in any
        /// case.
        /// </summary>
        public virtual DateTime? StatusEffectiveDate { get; set; }
        public virtual string TypeCode { get; set; }
        public virtual SimpleLookupItem Status { get; set; }
        public virtual SimpleLookupItem Type { get; set; }
    }
}
