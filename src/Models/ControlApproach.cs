/*
 * Base for a control approach: a description, optional efficiency, effect and year, a
 * not-controlled flag, and its list of entity control devices.
 */
using System.Collections.Generic;

namespace Eltatra.Models
{
    public abstract class ControlApproach : BaseIdentityModel
    {
        public virtual string Description { get; set; }
        public virtual decimal? Efficency { get; set; }
        public virtual decimal? Effect { get; set; }
        public virtual int? Year { get; set; }
        public virtual bool NotControlled { get; set; }
        public virtual List<EntityControlDevice> EntityControlDevices { get; set; }

        public ControlApproach()
        {
            // The list starts empty so devices can be added without a null check.
            EntityControlDevices = new List<EntityControlDevice>();
        }
    }
}
