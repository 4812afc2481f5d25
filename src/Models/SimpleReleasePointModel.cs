/*
 * Base release point fields shared by derived models: the owning facility id, identifier,
 * description, and type and status. Each of type and status is held as both a code string and a
 * lookup item, and status also has an as-of date.
 */
using System;

namespace Eltatra.Models
{
    public abstract class SimpleReleasePointModel : BaseAuthoredModel
    {
        public virtual int FacilityId { get; set; }
        public virtual string Identifier { get; set; }
        public virtual string Description { get; set; }
        public virtual string TypeCode { get; set; }
        public virtual string StatusCode { get; set; }

        public virtual SimpleLookupItem Type { get; set; }
        public virtual SimpleLookupItem Status { get; set; }
        public virtual DateTime? StatusAsOfDate { get; set; }
    }
}
