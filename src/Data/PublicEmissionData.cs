/*
 * Deletes every P_RPT_PRD_EMIS row whose RPT_PRD_ID matches the given id in the caller's session,
 * and reports whether any row was removed.
 */
using System.Linq;
using NHibernate;
using NHibernate.Linq;
using Eltatra.Models;

namespace Eltatra.Data {
    public class PublicEmissionData : BaseData<PublicEmission>, IEmissionData {
        public bool DeleteAllByProcessEmission(int processEmissionId, ISession session) {
            var query = session.CreateSQLQuery("DELETE from P_RPT_PRD_EMIS where RPT_PRD_ID = :processEmissionId");
            query.SetInt32("processEmissionId", processEmissionId);
            // False only means no row matched; it does not signal an error.
            return (query.ExecuteUpdate() > 0);
        }
    }
}
