using NHibernate;
using Eltatra.Models;

namespace Eltatra.Data
{
    /// <summary>
    /// Data access layer to <see cref="Eltatra.Models.AlternateName"/> in the Agency service level.
    /// </summary>
    public class AgencyFacilityAlternateNameData : BaseData<AlternateName>, IAlternateNameData
    {
        /// <summary>
        /// Deletes all alternate names by facility
        /// </summary>
        /// <param name="facilityId">ID of facility to delete</param>
        /// <returns>true if at least one was deleted, false otherwise</returns>
        public bool DeleteAllByFacility(int facilityId, ISession session)
        {
            // All alternate names of the facility are removed in the caller's transaction, usually
            // before new ones are saved.
            var query = session.CreateSQLQuery("DELETE from M_ALT_FAC_NAME where FAC_SITE_ID = :facilityId");
            query.SetInt32("facilityId", facilityId);
            return query.ExecuteUpdate() > 0;
        }
    }
}
