namespace Eltatra.Data
{
    using Models;
    using NHibernate.Linq;
    using NHibernate;

    /// <summary>
    /// Represents the release point identifier data service used by the ORM service.
    /// </summary>
    public class AgencyReleasePointIdentifierData : BaseData, IReleasePointIdentifierData
    {
        /// <summary>
        /// Remove all identifiers associated with the specified release point id.
        /// <param name="releasePointId">The release point id.</param>
        /// </summary>
        public void DeleteAllByReleasePoint(int releasePointId, ISession session)
        {
            // Raw SQL in the caller's session, so it joins the caller's transaction; no result is
            // reported, and a point with no identifiers is simply a no-op.
            var sql = "DELETE FROM M_REL_PT_IDEN WHERE REL_PT_ID=:releasePointId";

            var query = session.CreateSQLQuery(sql);
            query.SetInt32("releasePointId", releasePointId);
            query.ExecuteUpdate();
        }
    }
}
