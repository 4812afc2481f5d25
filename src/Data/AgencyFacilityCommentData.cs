using Eltatra.Models;
using Spring.Data.Common;
using NHibernate;

namespace Eltatra.Data
{
    /// <summary>
    /// Data Access Layer (DAL) for the <see cref="Eltatra.Models.AgencyFacilityCommentModel"/>.
    /// </summary>
    public class AgencyFacilityCommentData : BaseData<AgencyFacilityCommentModel>, IFacilityCommentData
    {
        /// <summary>
        /// Deletes every comment of the facility in the caller's session.
        /// </summary>
        /// <returns>number of deleted rows</returns>
        public int DeleteAllByFacility(int facilityId, ISession session)
        {
            var query = session.CreateSQLQuery("DELETE from M_FAC_SITE_CMNT where FAC_SITE_ID = :facilityId");
            query.SetInt32("facilityId", facilityId);
            return query.ExecuteUpdate();
        }
    }
}
