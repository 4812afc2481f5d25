/*
 * Control approach tied to an emission unit by integer id; the agency class is a concrete subclass
 * with no additions.
 */
using FluentNHibernate.Mapping;
namespace Eltatra.Models
{
    public abstract class EmissionUnitControlApproach : ControlApproach
    {
        private int _emissionUnitId;

        public virtual int EmissionUnitId
        {
            get { return _emissionUnitId; }
            set { _emissionUnitId = value; }
        }
    }
    
    public class AgencyEmissionUnitControlApproach : EmissionUnitControlApproach
    {
    }
}
