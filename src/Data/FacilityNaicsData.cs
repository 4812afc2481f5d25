/*
 * Replaces a facility's NAICS entries with one primary code, using the caller's session.
 */
using NHibernate;
using Eltatra.Models;
using NHibernate.Transform;
using NHibernate.Linq;

namespace Eltatra.Data
{
    public class FacilityNaicsData : NaicsData<PublicFacilityNaicsModel>, IFacilityNaicsData
    {
        public override void SaveOrUpdate(ISession session, int facilityId, string code)
        {
            // Clears every existing code for the facility so the new one is the only entry.
            session.CreateSQLQuery("DELETE FROM P_FAC_NAICS WHERE FAC_SITE_ID=:facilityId").SetInt32("facilityId", facilityId).ExecuteUpdate();
            PublicFacilityNaicsModel n = new PublicFacilityNaicsModel();
            n.FacilityId = facilityId;
            // The single saved code is flagged as primary with the value 1.
            n.IsPrimaryIndicator = 1;
            n.Naics = code;
            session.Save(n);
        }
    }
}
