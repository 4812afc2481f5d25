/*
 * Deletes every identifier row of one unit process with parameterized SQL on the caller's session,
 * and returns true only if at least one row was removed.
 */
namespace Eltatra.Data
{
    public class AgencyUnitProcessIdentifierData : BaseData, IUnitProcessIdentifierData
    {

        public bool DeleteAllByUnitProcess(int unitProcessId, NHibernate.ISession session)
        {
            const string sql = "DELETE FROM M_UNIT_PROC_IDEN WHERE UNIT_PROC_ID=:unitProcessId";

            var seQuery = session.CreateSQLQuery(sql);
            seQuery.SetInt32("unitProcessId", unitProcessId);
            return seQuery.ExecuteUpdate() > 0;
        }
    }
}
