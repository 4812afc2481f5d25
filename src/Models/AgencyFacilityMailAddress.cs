/*
 * Address models tied to a facility by integer id; the mailing-address type adds nothing to the
 * base.
 */
using FluentNHibernate.Mapping;

namespace Eltatra.Models
{
    public class FacilityAddressModel : AddressModel
    {
        private int _facilityId;

        public virtual int FacilityId
        {
            get { return _facilityId; }
            set { _facilityId = value; }
        }
    }

    public class AgencyFacilityMailAddress : FacilityAddressModel
    {

    }
}
