using NHibernate;
using Eltatra.Models;

namespace Eltatra.Data
{
    /// <summary>
    /// Data access layer to <see cref="Eltatra.Models.Emission"/> in the Agency service level.
    /// </summary>
    public class AgencyEmissionData : BaseData<AgencyEmission>, IEmissionData
    {
        /// <summary>
        /// Deletes all Emissions belonging to the Process Emission
        /// </summary>
        /// <param name="processEmissionId">Process Emission ID</param>
        /// <returns>true if at least one was deleted, false otherwise</returns>
        public bool DeleteAllByProcessEmission(int processEmissionId, ISession session)
        {
            // Every emission row under the process emission is removed inside the caller's
            // transaction.
            var query = session.CreateSQLQuery("DELETE from M_RPT_PRD_EMIS where RPT_PRD_ID = :processEmissionId");
            query.SetInt32("processEmissionId", processEmissionId);

            // False means there was nothing to delete.
            return query.ExecuteUpdate() > 0;
        }
    }
}
