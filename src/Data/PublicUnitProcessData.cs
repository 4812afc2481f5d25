/*
 * Reads public unit process records for the data layer. Each method opens its own session from
 * GetSession and disposes it before returning, so no state is carried between calls. Most lookups
 * filter PublicUnitProcess by emission unit, facility, report, control device or release point,
 * reaching the parent through LINQ joins on id columns, and return the rows typed as UnitProcess.
 * One lookup runs hand-written SQL mapped back onto the entity, and two methods return a yes-or-no
 * answer from a count or existence query.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using Eltatra.Models;
using FluentNHibernate.Utils;
using NHibernate.Linq;
using NHibernate.SqlCommand;
using FluentNHibernate.Data;
using NHibernate;
using NHibernate.Criterion;
using NHibernate.Transform;
using Spring.Context;
using Spring.Data.NHibernate;

namespace Eltatra.Data
{
    public class PublicUnitProcessData : BaseData<PublicUnitProcess>, IUnitProcessData
    {
        public List<UnitProcess> GetUnitProcessesByFacility(int facilityId)
        {
            using (var session = GetSession())
            {
                // Joins each unit process to its emission unit on EmissionUnitId so the facility
                // filter can be applied to the emission unit, then projects back to the unit
                // process alone.
                IQueryable<PublicUnitProcess> q = session.Query<PublicUnitProcess>().Join(
                                                    session.Query<PublicEmissionUnit>(),
                                                    up => up.EmissionUnitId,
                                                    eu => eu.Id,
                                                    (up, eu) => new { up, eu })
                                                    .Where(up => up.eu.FacilityId == facilityId)
                                                    .Select(up => up.up);
                
                // Distinct drops repeats that the join could yield. The list is built here, while
                // the session is still open, because the query runs only when it is enumerated.
                List<UnitProcess> result =  q.Distinct().ToList<UnitProcess>();
                
                return result;
            }
        }

        public UnitProcess GetUnitProcess(int id)
        {
            using (var session = GetSession())
            {
                // FirstOrDefault returns the row with this id, or the type's default when no row
                // matches.
                var result =  session.Query<PublicUnitProcess>().Where(d => d.Id == id).FirstOrDefault().As<UnitProcess>();
                return result;
            }
            
        }

        public List<string> GetUnitProcessIdentifiers(int emissionUnitId)
        {
            using (var session = GetSession())
            {
                // Only the identifier column is selected, with repeats removed, so two processes
                // that share an identifier under one emission unit show up once.
                return session.Query<PublicUnitProcess>().Where(d => d.EmissionUnitId == emissionUnitId).Select(d=> d.Identifier).Distinct().ToList<string>();
            }
        }

        public List<UnitProcess> GetUnitProcessesByEmissionUnit(int emissionUnitId)
        {
            using (var session = GetSession())
            {
                // Filters on the emission unit foreign key alone, with no join needed.
                return session.Query<PublicUnitProcess>().Where( d => d.EmissionUnitId == emissionUnitId).Distinct().ToList<UnitProcess>();
            }
        }

        public UnitProcess GetByIdentifierAndEmissionUnitIdentifier(string identifier, string emissionUnitIdentifier, int agencyReportId)
        {
            using (var session = GetSession())
            {
                // Raw SQL walks from unit process to emission unit, facility site and facility
                // emission report, so both identifiers are matched inside a single agency report.
                // The report filter keeps matches from other reports out.
                var q = session.CreateSQLQuery(@"SELECT up.UNIT_PROC_ID
                                                                  ,up.EMIS_UNIT_ID
                                                                  ,up.IS_ADD_IND
                                                                  ,up.UNIT_PROC_IDEN
                                                                  ,up.E_SRC_CLASS_CD
                                                                  ,up.PROC_DESC
                                                                  ,up.PROC_CMNT
                                                                  ,up.LAST_UPDATED_DATE   
                                                                  ,up.LAST_UPDATED_BY_USER_ID
                                                                  ,up.MSTR_UNIT_PROC_ID
                                                                  ,up.FINAL_EMIS_YEAR                                                         
                                                            FROM
                                                                P_UNIT_PROC up
                                                                INNER JOIN P_EMIS_UNIT eu ON up.EMIS_UNIT_ID = eu.EMIS_UNIT_ID
                                                                INNER JOIN P_FAC_SITE fs ON eu.FAC_SITE_ID = fs.FAC_SITE_ID
                                                                INNER JOIN P_FAC_EMIS_RPT fer ON fs.FAC_EMIS_RPT_ID = fer.FAC_EMIS_RPT_ID
                                                               
                                                            WHERE
                                                                eu.EMIS_UNIT_IDEN = :emissionUnitIdentifier AND up.UNIT_PROC_IDEN = :unitProcessIden AND fer.AGN_RPT_ID=:reportId");

                q.SetString("emissionUnitIdentifier", emissionUnitIdentifier);
                q.SetString("unitProcessIden", identifier);
                q.SetInt32("reportId", agencyReportId);
                // AddEntity maps the selected columns onto PublicUnitProcess, so the select list
                // must cover the columns that the entity's mapping reads.
                q.AddEntity(typeof(PublicUnitProcess));
                // UniqueResult returns null when no row matches and throws when more than one
                // does, so the three filters together must pick at most one row.
                return q.UniqueResult<PublicUnitProcess>();
            }
        }

        public bool IsIdentifierUnique(UnitProcess unitProcess)
        {
            using (var session = GetSession())
            {
                
                // Counts other unit processes in the same emission unit with the same identifier.
                // Excluding the record's own Id lets an existing record keep its identifier on
                // update. For example, process 7 named 'A' with sibling 9 also named 'A' gives a
                // count of 1, so the result is false.
                var q = session.Query<PublicUnitProcess>().Where(up => up.Identifier == unitProcess.Identifier && up.Id != unitProcess.Id && up.EmissionUnitId == unitProcess.EmissionUnitId).Count();
                return q == 0;
            }
        }

        /// <summary>
        /// Identifiers of the unit processes whose control approach uses the device, each once.
        /// </summary>
        public List<string> GetRelatedUnitProcessIdentifiers(int controlDeviceId)
        {
            // Identifiers are taken from the list that was already loaded, so this Distinct runs
            // in memory.
            return GetUnitProcessesByControlDevice(controlDeviceId).Select(up => up.Identifier).Distinct().ToList();
        }

        /// <summary>
        /// Unit processes whose control approach uses the device.
        /// </summary>
        public List<UnitProcess> GetUnitProcessesByControlDevice(int controlDeviceId)
        {
            using (var session = GetSession())
            {
                // Walks from the control device link to its control approach and then to the unit
                // process. A process reached through several approaches or links would appear more
                // than once without Distinct.
                return (from e in session.Query<PublicUnitProcessControlDevice>()
                        where e.ControlDeviceId == controlDeviceId
                        join a in session.Query<PublicUnitProcessControlApproach>() on e.ControlApproachId equals a.Id
                        join up in session.Query<PublicUnitProcess>() on a.UnitProcessId equals up.Id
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
                // Joins release point links to their unit processes. Distinct removes repeats when
                // a process has several links to the same release point.
                return (from uprp in session.Query<PublicUnitProcessReleasePoint>()
                        where uprp.ReleasePointId == releasePointId
                        join up in session.Query<PublicUnitProcess>() on uprp.UnitProcessId equals up.Id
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
                // Chains unit process, emission unit, facility and report model. The facility
                // points at the report model's Id, while the filter compares the report model's
                // ReportId with the argument. No Distinct is applied, so every joined row is
                // returned.
                return (from up in session.Query<PublicUnitProcess>()
                        join eu in session.Query<PublicEmissionUnit>() on up.EmissionUnitId equals eu.Id
                        join f in session.Query<PublicFacilityModel>() on eu.FacilityId equals f.Id
                        join r in session.Query<PublicReportModel>() on f.ReportId equals r.Id
                        where r.ReportId == reportId
                        select up).ToList<UnitProcess>();
            }
        }

        /// <summary>
        /// True when the unit process has no process emissions.
        /// </summary>
        public bool CanDelete(int id)
        {
            using (var session = GetSession())
            {
                // Any is sent as an existence query, so no emission rows are loaded.
                return !session.Query<PublicProcessEmission>().Any(pe => pe.UnitProcessId == id);
            }
        }
    }
}
