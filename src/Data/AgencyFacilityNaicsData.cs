/*
 * Replaces a facility's NAICS codes with one primary code, working in the caller's session.
 */
namespace Eltatra.Data
{
    using System;
    using Models;
    using NHibernate;
    using NHibernate.Linq;

    public class AgencyFacilityNaicsData : NaicsData<AgencyFacilityNaicsModel>, IFacilityNaicsData
    {
        public override void SaveOrUpdate(ISession session, int facilityId, String code) {
            // Every existing row for the facility is deleted first, whatever the new code is.
            var sql = "DELETE FROM M_FAC_NAICS WHERE FAC_SITE_ID=:facilityId";
            var query = session.CreateSQLQuery(sql);
            query.SetInt32("facilityId", facilityId);
            query.ExecuteUpdate();

            var naics = new AgencyFacilityNaicsModel
            {
                FacilityId = facilityId,
                IsPrimaryIndicator = 1,
                Naics = code
            };

            // A null, empty or whitespace code such as "  " saves nothing, so the facility is left
            // with no NAICS rows.
            if (!String.IsNullOrWhiteSpace(naics.Naics))
            {
                session.Save(naics);
            }
        }
    }
}
