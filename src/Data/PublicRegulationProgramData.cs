/*
 * Deletes the regulation program links of one emission unit or one unit process with parameterized
 * SQL, running on the session the caller supplies.
 */
using System.Linq;

namespace Eltatra.Data
{
    public class PublicRegulationProgramData : BaseData, IRegulationProgramData
    {
        public bool DeleteAllByEmissionUnit(int emissionUnitId, NHibernate.ISession session)
        {
            const string sql = "DELETE from P_EMIS_UNIT_REG_PGM " +
                "where EMIS_UNIT_ID = :emissionUnitId";

            var seQuery = session.CreateSQLQuery(sql);
            seQuery.SetInt32("emissionUnitId", emissionUnitId);
            // Reports only whether anything was deleted; zero matching rows gives false.
            return seQuery.ExecuteUpdate() > 0;
        }

        /// <summary>
        /// Follows the same pattern as the emission unit delete, against the unit process table.
        /// </summary>
        public bool DeleteAllByUnitProcess(int unitProcessId, NHibernate.ISession session)
        {
            const string sql = "DELETE from P_UNIT_PROC_REG_PGM " +
                "where UNIT_PROC_ID = :unitProcessId";

            var seQuery = session.CreateSQLQuery(sql);
            seQuery.SetInt32("unitProcessId", unitProcessId);
            return seQuery.ExecuteUpdate() > 0;
        }
    }
}
