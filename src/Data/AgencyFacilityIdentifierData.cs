namespace Eltatra.Data
{
    using System.Linq;
    using Models;
    using NHibernate.Linq;
    using NHibernate;

    /// <summary>
    /// Represents the facility identifier data service used by the ORM service.
    /// </summary>
    public class AgencyFacilityIdentifierData : BaseData<AgencyFacilityIdentifierModel>, IFacilityIdentifierData
    {
        /// <summary>
        /// Remove all identifiers associated with the specified facility id.
        /// <param name="facilityId">The facility id.</param>
        /// </summary>
        public bool DeleteAllByFacility(int facilityId, ISession session)
        {
            // Runs as raw SQL in the caller's session, so it joins the caller's transaction and
            // skips NHibernate cascades and the session cache for these rows.
            var sql = "DELETE from M_FAC_IDEN where FAC_SITE_ID = :facilityId";

            var query = session.CreateSQLQuery(sql);
            query.SetInt32("facilityId", facilityId);
            // True only when at least one row was removed; a facility with no identifiers returns
            // false rather than failing.
            return query.ExecuteUpdate() > 0;
        }
    }
}
