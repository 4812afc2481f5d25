using System.Collections.Generic;
using System.Linq;
using NHibernate.Linq;
using Eltatra.Models;

namespace Eltatra.Data
{
    /// <summary>
    /// Data access for agency-level unit processes, exposed through IUnitProcessData as the shared
    /// UnitProcess type.
    /// </summary>
    public class AgencyUnitProcessData : BaseData<AgencyUnitProcess>, IUnitProcessData
    {
        #region IUnitProcessData Members

        /// <summary>
        /// Get specific agency unit process by id
        /// </summary>
        /// <param name="id">
        /// The id.
        /// </param>
        /// <returns>
        /// specific agency unit process
        /// </returns>
        public UnitProcess GetUnitProcess(int id)
        {
            using (var session = GetSession())
            {
                // FirstOrDefault yields null when no row has this id, so callers must handle a
                // null process.
                return session.Query<AgencyUnitProcess>().Where(d => d.Id == id).FirstOrDefault().As<UnitProcess>();
            }
        }

        /// <summary>
        /// Obtiene los diferentes identificadores de proceso para una unidad de emisión
        /// </summary>
        /// <param name="emissionUnitId">
        /// The emission Unit Id.
        /// </param>
        /// <returns>
        /// The list of identifiers
        /// </returns>
        public List<string> GetUnitProcessIdentifiers(int emissionUnitId)
        {
            // Distinct collapses repeated identifiers within the unit into one entry.
            using (var session = GetSession())
            {
                return
                    session.Query<AgencyUnitProcess>().Where(d => d.EmissionUnitId == emissionUnitId).Select(
                        d => d.Identifier).Distinct().ToList();
            }
        }

        /// <summary>
        /// Get a collection of process in base of a specific emission unit
        /// </summary>
        /// <param name="emissionUnitId">
        /// The emission Unit Id.
        /// </param>
        /// <returns>
        /// Collection of processes
        /// </returns>
        public List<UnitProcess> GetUnitProcessesByEmissionUnit(int emissionUnitId)
        {
            // The result is copied into a List of the base type UnitProcess, so callers see agency
            // processes only through that type.
            using (var session = GetSession())
            {
                return
                    session.Query<AgencyUnitProcess>().Where(d => d.EmissionUnitId == emissionUnitId).Distinct().
                        ToList<UnitProcess>();
            }
        }

        /// <summary>
        /// Obtains a process in particular by its identifier and the emission unit identifier
        /// </summary>
        /// <param name="identifier">
        /// The identifier to search for
        /// </param>
        /// <param name="emissionUnitIdentifier">
        /// The emission Unit id to search within
        /// </param>
        /// <param name="agencyReportId">Id of the Agency report</param>
        /// <returns>
        /// Collection of processes
        /// </returns>
        public UnitProcess GetByIdentifierAndEmissionUnitIdentifier(string identifier, string emissionUnitIdentifier, int agencyReportId)
        {
            using (var session = GetSession())
            {
                // The check on M_RPT_PRD limits matches to processes that have a reporting period
                // in this report.
                var query =
                    session.CreateSQLQuery(
                        @"SELECT up.UNIT_PROC_ID
                                                                  ,up.EMIS_UNIT_ID
                                                                  ,up.UNIT_PROC_IDEN
                                                                  ,up.E_SRC_CLASS_CD
                                                                  ,up.PROC_DESC
                                                                  ,up.PROC_CMNT                                                            
                                                            FROM
                                                                M_UNIT_PROC up
                                                                INNER JOIN M_EMIS_UNIT eu ON up.EMIS_UNIT_ID = eu.EMIS_UNIT_ID
                                                                INNER JOIN M_FAC_SITE fs ON eu.FAC_SITE_ID = fs.FAC_SITE_ID
                                                                INNER JOIN M_AGN_RPT ar ON fs.AGN_RPT_ID = ar.AGN_RPT_ID
                                                            WHERE
                                                                eu.EMIS_UNIT_IDEN = :emissionUnitIdentifier AND up.UNIT_PROC_IDEN = :unitProcessIden
                                                                AND EXISTS (SELECT 1 FROM M_RPT_PRD rp WHERE rp.UNIT_PROC_ID = up.UNIT_PROC_ID AND rp.REPORT_ID = :reportId)");
                query.SetString("emissionUnitIdentifier", emissionUnitIdentifier);
                query.SetString("unitProcessIden", identifier);
                query.SetInt32("reportId", agencyReportId);
                query.AddEntity(typeof(AgencyUnitProcess));
                // UniqueResult expects at most one row. Several reporting-period rows for the
                // report do not repeat the process, since they are only tested for existence.
                return query.UniqueResult<UnitProcess>();
            }
        }

        /// <summary>
        /// Gets the collection of process in an emission unit
        /// </summary>
        /// <param name="facilityId">
        /// The facility id.
        /// </param>
        /// <returns>
        /// Collection of <see cref="UnitProcess"/>.
        /// </returns>
        public List<UnitProcess> GetUnitProcessesByFacility(int facilityId)
        {
            using (var session = GetSession())
            {
                // Emission units are joined to processes on the unit id so that processes can be
                // filtered by the facility of their unit.
                var joint =
                    session.Query<AgencyEmissionUnit>().Join(
                        session.Query<AgencyUnitProcess>(),
                        d => d.Id,
                        r => r.EmissionUnitId,
                        (d, r) => new { d, r });

                // Distinct removes processes repeated by the join before they are returned as
                // UnitProcess.
                return joint.Where(h => h.d.FacilityId == facilityId).Select(h => h.r).Distinct().ToList<UnitProcess>();
            }
        }

        /// <summary>
        /// Checks whether the process can be deleted
        /// </summary>
        /// <param name="id">agency process to check</param>
        /// <returns>returns true if can be deleted, false otherwise</returns>
        public bool CanDelete(int id)
        {
            // A process counts as referenced when any P_UNIT_PROC or M_UNIT_PROC row names it as
            // its master. Any such row blocks deletion.
            string query = @"SELECT COUNT(*)
                            FROM M_UNIT_PROC
                            WHERE
                            UNIT_PROC_ID IN (SELECT UNIT_PROC_ID FROM P_UNIT_PROC WHERE MSTR_UNIT_PROC_ID = {0})
                            OR UNIT_PROC_ID IN (SELECT UNIT_PROC_ID FROM M_UNIT_PROC WHERE MSTR_UNIT_PROC_ID = {0})";
            // Both {0} slots receive the same provider-specific parameter name, so one bound value
            // serves both subqueries.
            query = string.Format(query, CreateParameterName("unit_process_id"));
            var parameters = AdoTemplate.CreateDbParameters();
            parameters.Add("unit_process_id", System.Data.DbType.Int32).Value = id;
            // Deletion is allowed only when the count is exactly zero.
            return System.Convert.ToInt32(AdoTemplate.ExecuteScalar(System.Data.CommandType.Text, query, parameters)) == 0;
        }

        /// <summary>
        /// Check if a process identifier is unique
        /// </summary>
        /// <param name="unitProcess">unit process</param>
        /// <returns>true if is unique</returns>
        public bool IsIdentifierUnique(UnitProcess unitProcess)
        {
            using (var session = GetSession())
            {
                // The process's own id is excluded so that saving an existing record does not
                // clash with itself. Uniqueness is checked only within the same emission unit.
                return session.Query<AgencyUnitProcess>().Where(up => up.Identifier == unitProcess.Identifier && up.Id != unitProcess.Id && up.EmissionUnitId == unitProcess.EmissionUnitId).Count() == 0;
            }
        }


        /// <summary>
        /// Identifiers of the unit processes whose control approach uses the device, each once.
        /// </summary>
        public List<string> GetRelatedUnitProcessIdentifiers(int controlDeviceId)
        {
            return GetUnitProcessesByControlDevice(controlDeviceId).Select(up => up.Identifier).Distinct().ToList();
        }

        /// <summary>
        /// Unit processes whose control approach uses the device.
        /// </summary>
        public List<UnitProcess> GetUnitProcessesByControlDevice(int controlDeviceId)
        {
            using (var session = GetSession())
            {
                return (from e in session.Query<AgencyUnitProcessControlDevice>()
                        where e.ControlDeviceId == controlDeviceId
                        join a in session.Query<AgencyUnitProcessControlApproach>() on e.ControlApproachId equals a.Id
                        join up in session.Query<AgencyUnitProcess>() on a.UnitProcessId equals up.Id
                        select up).Distinct().ToList<UnitProcess>();
            }
        }

        /// <summary>
        /// Unit processes linked to the release point. The release point belongs to one facility,
        /// so the report adds no further filter.
        /// </summary>
        public List<UnitProcess> GetReleasePointUnitProcesses(int reportId, int releasePointId)
        {
            using (var session = GetSession())
            {
                return (from uprp in session.Query<AgencyUnitProcessReleasePoint>()
                        where uprp.ReleasePointId == releasePointId
                        join up in session.Query<AgencyUnitProcess>() on uprp.UnitProcessId equals up.Id
                        select up).Distinct().ToList<UnitProcess>();
            }
        }

        /// <summary>
        /// Unit processes of the facility that belongs to the report.
        /// </summary>
        public List<UnitProcess> GetUnitProcessesByAgencyReport(int reportId)
        {
            using (var session = GetSession())
            {
                return (from up in session.Query<AgencyUnitProcess>()
                        join eu in session.Query<AgencyEmissionUnit>() on up.EmissionUnitId equals eu.Id
                        join f in session.Query<AgencyFacilityModel>() on eu.FacilityId equals f.Id
                        where f.ReportId == reportId
                        select up).ToList<UnitProcess>();
            }
        }

        #endregion  
    }
}
