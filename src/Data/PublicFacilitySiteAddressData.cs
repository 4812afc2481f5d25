/*
 * Keeps at most one site address per facility by deleting the facility's existing rows before
 * saving a new one, and reads that address back by facility id.
 */
using System.Linq;
using NHibernate;
using Eltatra.Models;
using NHibernate.Transform;
using NHibernate.Linq;

namespace Eltatra.Data
{
    public class PublicFacilitySiteAddressData : BaseData<PublicFacilitySiteAddressModel>, IFacilitySiteAddressData
    {
        public void UpdateSiteAddress(ISession session, int facilityId, FacilityAddressModel address)
        {
            // The raw SQL delete runs in the caller's session and removes every site address row
            // for the facility first, so the later save leaves no duplicates.
            session.CreateSQLQuery("DELETE FROM P_FAC_SITE_ADDR WHERE FAC_SITE_ID=:facilityId").SetInt32("facilityId", facilityId).ExecuteUpdate();
            // A null address just leaves the facility without a site address.
            if (address != null)
            {
                address.FacilityId = facilityId;
                session.Save(address);
            }
        }

        public FacilityAddressModel GetFacilitySiteAddress(int facilityId)
        {
            // This reads through its own session from GetSession, not the caller's, and returns
            // null when no row matches.
            return GetSession().Query<PublicFacilitySiteAddressModel>().Where(d => d.FacilityId.Equals(facilityId)).ToList().FirstOrDefault();
        }
    }
}
