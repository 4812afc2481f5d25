/*
 * Replaces a facility's mailing address and reads it back. UpdateMailAddress works in the caller's
 * session: it deletes every M_FAC_MAIL_ADDR row for the facility, then saves the given address if
 * one is supplied.
 */
namespace Eltatra.Data
{
    using System.Linq;
    using Models;
    using NHibernate;
    using NHibernate.Linq;

    public class AgencyFacilityMailAddressData : BaseData<AgencyFacilityMailAddress>, IFacilityMailAddressData
    {
        public void UpdateMailAddress(ISession session, int facilityId, FacilityAddressModel address)
        {
            // The delete runs whether or not an address is given, so passing null clears the
            // facility's mail address.
            var sql = "DELETE FROM M_FAC_MAIL_ADDR WHERE FAC_SITE_ID=:facilityId";
            var query = session.CreateSQLQuery(sql);
            query.SetInt32("facilityId", facilityId);
            query.ExecuteUpdate();

            if (address != null)
            {
                // The caller's object is changed: its Id becomes 0 and its FacilityId is set to
                // the target facility before it is saved.
                address.Id = 0;
                address.FacilityId = facilityId;
                session.Save(address);
            }
        }

        public FacilityAddressModel GetFacilityMailAddress(int facilityId)
        {
            // Returns null when the facility has no mail address row, and the first match if there
            // are several.
            return GetSession().Query<AgencyFacilityMailAddress>().FirstOrDefault(x => x.FacilityId == facilityId);
        }
    }
}
