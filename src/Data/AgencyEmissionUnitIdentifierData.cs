/*
 * Deletes the identifier rows of one emission unit with a parameterized SQL statement on the
 * caller's session, and returns whether any row was removed.
 */
namespace Eltatra.Data
{
    public class AgencyEmissionUnitIdentifierData : BaseData, IEmissionUnitIdentifierData
    {

        public bool DeleteAllByEmissionUnit(int emissionUnitId, NHibernate.ISession session)
        {
            const string sql = "DELETE FROM M_EMIS_UNIT_IDEN WHERE EMIS_UNIT_ID=:emissionUnitId"; 
          
            var seQuery = session.CreateSQLQuery(sql);
            seQuery.SetInt32("emissionUnitId", emissionUnitId);
            return seQuery.ExecuteUpdate() > 0;
        }
    }
}
