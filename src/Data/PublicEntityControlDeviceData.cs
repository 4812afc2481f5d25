/*
 * Deletes, in the caller's session, the rows tied to a control approach id. One raw SQL delete
 * targets P_EMIS_UNIT_CTRL_DEVC and another targets P_UNIT_PROC_CTRL_DEVC. Each returns true only
 * when at least one row was deleted.
 */
using NHibernate;

namespace Eltatra.Data
{
    public class PublicEntityControlDeviceData : BaseData, IEntityControlDeviceData
    {
        public bool DeleteAllEmissionUnitRelatedByControlApproach(int controlApproachId, ISession session)
        {
            var query =
                session.CreateSQLQuery(
                    "DELETE from P_EMIS_UNIT_CTRL_DEVC where EMIS_UNIT_CTRL_APCH_ID = :controlApproachId");
            query.SetInt32("controlApproachId", controlApproachId);
            // This method touches only P_EMIS_UNIT_CTRL_DEVC, so rows with the same id in
            // P_UNIT_PROC_CTRL_DEVC stay until the other method runs.
            return (query.ExecuteUpdate() > 0);
                
        }

        public bool DeleteAllUnitProcessRelatedByControlApproach(int controlApproachId,ISession session)
        {
            var query =
                session.CreateSQLQuery(
                    "DELETE from P_UNIT_PROC_CTRL_DEVC where UNIT_PROC_CTRL_APCH_ID = :controlApproachId");
            query.SetInt32("controlApproachId", controlApproachId);
            return (query.ExecuteUpdate() > 0);
        }
    }
}
