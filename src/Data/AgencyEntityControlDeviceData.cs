/*
 * Removes the control device rows tied to one control approach, from either the emission unit
 * table or the unit process table. Both methods run parameterized SQL on a session the caller
 * passes in, and neither opens nor disposes that session.
 */
using System.Linq;

namespace Eltatra.Data
{
    public class AgencyEntityControlDeviceData : BaseData, IEntityControlDeviceData
    {
        public bool DeleteAllEmissionUnitRelatedByControlApproach(int controlApproachId, NHibernate.ISession session)
        {
            const string sql = "DELETE from M_EMIS_UNIT_CTRL_DEVC " +
                "where EMIS_UNIT_CTRL_APCH_ID = :controlApproachId";

            var seQuery = session.CreateSQLQuery(sql);
            seQuery.SetInt32("controlApproachId", controlApproachId);
            // A result of false means no row matched the approach id; it is not an error.
            return seQuery.ExecuteUpdate() > 0;
        }

        public bool DeleteAllUnitProcessRelatedByControlApproach(int controlApproachId, NHibernate.ISession session)
        {
            const string sql = "DELETE from M_UNIT_PROC_CTRL_DEVC " +
                "where UNIT_PROC_CTRL_APCH_ID = :controlApproachId";

            var seQuery = session.CreateSQLQuery(sql);
            seQuery.SetInt32("controlApproachId", controlApproachId);
            return seQuery.ExecuteUpdate() > 0;
        }
    }
}
