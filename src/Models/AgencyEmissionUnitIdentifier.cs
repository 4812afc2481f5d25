/*
 * Identifier model linked to an emission unit through a plain integer id only.
 */
namespace Eltatra.Models
{
    public class AgencyEmissionUnitIdentifier : Identifier
    {
        private int _emissionUnitId;
        public virtual int EmissionUnitId
        {
            get { return _emissionUnitId; }
            set { _emissionUnitId = value; }
        }
    }
}
