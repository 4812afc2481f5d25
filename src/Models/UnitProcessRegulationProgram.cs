/*
 * Abstract regulation program base that adds an integer unit process id.
 */
using System;

namespace Eltatra.Models
{
    public abstract class UnitProcessRegulationProgram : RegulationProgram
    {
        public virtual Int32 UnitProcessId { get; set; }
    }
}
