/*
 * Abstract control approach base that adds only an integer unit process id.
 */
using System;

namespace Eltatra.Models
{
    public abstract class UnitProcessControlApproach : ControlApproach
    {
        public virtual Int32 UnitProcessId { get; set; }
    }
}
