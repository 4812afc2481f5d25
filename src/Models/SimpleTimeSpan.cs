using System;

namespace Eltatra.Models
{
    /// <summary>
    /// Start and end dates stored inline in the owning row.
    /// </summary>
    public class SimpleTimeSpan : BaseModel
    {
        public virtual DateTime? StartsOn { get; set; }
        public virtual DateTime? EndsOn { get; set; }
    }
}
