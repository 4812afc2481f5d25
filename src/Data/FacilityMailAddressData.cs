/*
 * Keeps at most one mail address per facility by deleting the facility's existing rows before
 * saving a new one, and reads that address back by facility id.
 */
using System.Linq;
using NHibernate;
using Eltatra.Models;
using NHibernate.Transform;
using NHibernate.Linq;

namespace Eltatra.Data
{
    public class FacilityMailAddressData : BaseData<PublicFacilityMailAddressModel>, IFacilityMailAddressData
    {
        public void UpdateMailAddress(ISession session, int facilityId, FacilityAddressModel address)
        {
            // The raw SQL delete runs in the caller's session and removes every mail address row
            // for the facility first, so the later save leaves no duplicates.
            session.CreateSQLQuery("DELETE FROM P_FAC_MAIL_ADDR WHERE FAC_SITE_ID=:facilityId").SetInt32("facilityId", facilityId).ExecuteUpdate();
            // A null address just leaves the facility without a mail address.
            if (address != null)
            {
                // The address is bound to this facility id, whatever id it carried before.
                address.FacilityId = facilityId;
                session.Save(address);
            }
        }

        public FacilityAddressModel GetFacilityMailAddress(int facilityId)
        {
            // This reads through its own session from GetSession, not the caller's, and returns
            // null when no row matches.
            return GetSession().Query<PublicFacilityMailAddressModel>().Where(d => d.FacilityId.Equals(facilityId)).ToList().FirstOrDefault();
        }
    }
}
