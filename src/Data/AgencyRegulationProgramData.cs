namespace Eltatra.Data
{
    using NHibernate;
    using Models;

    /// <summary>
    /// Represents the regulation program data service used by the ORM service.
    /// </summary>
    public class AgencyRegulationProgramData : BaseData, IRegulationProgramData
    {
        /// <summary>
        /// Remove all regulation programs associated with the specified emission unit id.
        /// <param name="emissionUnitId">The emission unit id.</param>
        /// </summary>
        public bool DeleteAllByEmissionUnit(int emissionUnitId, ISession session)
        {
            // Raw SQL in the caller's session: the delete shares its transaction and bypasses
            // NHibernate mappings and cascades.
            var sql = "DELETE from M_EMIS_UNIT_REG_PGM where EMIS_UNIT_ID = :emissionUnitId";

            var query = session.CreateSQLQuery(sql);
            query.SetInt32("emissionUnitId", emissionUnitId);
            // Returns false when the emission unit had no programs; that case is not an error.
            return query.ExecuteUpdate() > 0;
        }

        /// <summary>
        /// Remove all regulation programs associated with the specified unit process id.
        /// <param name="unitProcessId">The unit process id.</param>
        /// </summary>
        public bool DeleteAllByUnitProcess(int unitProcessId, ISession session)
        {
            // Same pattern as the emission unit delete, but works on the unit process link table.
            var sql = "DELETE from M_UNIT_PROC_REG_PGM where UNIT_PROC_ID = :unitProcessId";

            var query = session.CreateSQLQuery(sql);
            query.SetInt32("unitProcessId", unitProcessId);
            // Returns false when the unit process had no programs; that case is not an error.
            return query.ExecuteUpdate() > 0;
        }
    }
}
