/*
 * Reads release points by id, facility, report, unit process or emission unit, and checks whether
 * one can be deleted or has a unique identifier. The query methods open their own session in a
 * using block. Each one materializes its result inside that block, so the data is loaded before
 * the session is disposed. CanDelete does not use NHibernate. It runs raw SQL through the ADO
 * template, with a parameter named by CreateParameterName.
 */
namespace Eltatra.Data
{
    using System;
    using System.Collections.Generic;
    using Models;
    using Spring.Data.Common;
    using Spring.Data.Core;
    using System.Data;
    using System.Linq;
    using NHibernate.Linq;

    /// <summary>
    /// Represents the release point data the release point data service.
    /// </summary>
    public class AgencyReleasePointData : ReleasePointData<AgencyReleasePoint>, IReleasePointData
    {
        public ReleasePoint GetReleasePoint(int id)
        {
            // SingleOrDefault returns null when no row has this id and throws if more than one
            // does.
            using (var session = this.GetSession())
            {
                return session.Query<AgencyReleasePoint>().SingleOrDefault(r => r.Id == id);
            }
        }

        public List<ReleasePoint> GetReleasePointsByFacility(int facilityId)
        {
            using (var session = this.GetSession())
            {
                // The typed AgencyReleasePoint results are returned as a list of the base
                // ReleasePoint type.
                return session.Query<AgencyReleasePoint>().Where(r => r.FacilityId == facilityId).ToList<ReleasePoint>();
            }
        }

        public List<ReleasePoint> GetReleasePointsByReport(int agencyReportId)
        {
            using (var session = this.GetSession())
            {
                // Each release point is joined to its facility, and only facilities whose ReportId
                // matches are kept. Distinct removes repeats, and ToList runs the query while the
                // session is still open.
                var masterReleasePoints = session.Query<AgencyReleasePoint>()
                    .Join(
                        session.Query<AgencyFacilityModel>(),
                        rp => rp.FacilityId,
                        f => f.Id,
                        (rp, f) => new { rp, f})
                    .Where(rp => rp.f.ReportId == agencyReportId)
                    .Select(rp => rp.rp)
                    .Distinct()
                    .ToList<ReleasePoint>();

                return masterReleasePoints;
            }
        }

        public List<ReleasePoint> GetReleasePointsByUnitProcess(int unitProcessId)
        {
            using (var session = this.GetSession())
            {
                // The link table connects unit processes to release points. Rows for the given
                // unit process are joined to their release points, and Distinct returns each
                // release point once even if it is linked more than once.
                var masterReleasePointsByUnitProcess = session.Query<AgencyUnitProcessReleasePoint>()
                .Join(
                     session.Query<AgencyReleasePoint>(),
                        uprp => uprp.ReleasePointId,
                        rp => rp.Id,
                        (uprp, rp) => new { uprp, rp })
                    .Where(uprp => uprp.uprp.UnitProcessId == unitProcessId)
                    .Select(uprp => uprp.rp)
                    .Distinct()
                    .ToList<ReleasePoint>();

                return masterReleasePointsByUnitProcess;
            }
        }

        /// <summary>
        /// Release points linked to the unit processes of the emission unit, each once.
        /// </summary>
        public List<ReleasePoint> GetReleasePointsByEmissionUnit(int emissionUnitId)
        {
            using (var session = this.GetSession())
            {
                // The chain goes from the emission unit to its unit processes, then to their link
                // rows, then to the release points. A release point shared by two unit processes
                // of the unit therefore comes out of the joins twice before Distinct.
                return (from up in session.Query<AgencyUnitProcess>()
                        where up.EmissionUnitId == emissionUnitId
                        join uprp in session.Query<AgencyUnitProcessReleasePoint>() on up.Id equals uprp.UnitProcessId
                        join rp in session.Query<AgencyReleasePoint>() on uprp.ReleasePointId equals rp.Id
                        select rp).Distinct().ToList<ReleasePoint>();
            }
        }

        public bool CanDelete(int id)
        {
            // Counts M_REL_PT rows whose id appears as a child of the given id through
            // MSTR_REL_PT_ID, in either P_REL_PT or M_REL_PT.
            var sql = @"SELECT COUNT(*)
                            FROM M_REL_PT
                            WHERE
                            REL_PT_ID IN (SELECT REL_PT_ID FROM P_REL_PT WHERE MSTR_REL_PT_ID = {0})
                            OR REL_PT_ID IN (SELECT REL_PT_ID FROM M_REL_PT WHERE MSTR_REL_PT_ID = {0})";
            
            // The same parameter name fills both {0} placeholders, so one bound value serves both
            // subqueries.
            sql = string.Format(sql, CreateParameterName("release_point_id"));

            IDbParameters parms = this.AdoTemplate.CreateDbParameters();
            parms.Add("release_point_id", DbType.Int32).Value = id;

            // Deletion is allowed only when the count is 0, meaning no row in either table names
            // this id as its master.
            return Convert.ToInt32(this.AdoTemplate.ExecuteScalar(System.Data.CommandType.Text, sql, parms)) == 0;
        }

        public bool IsIdentifierUnique(Models.ReleasePoint releasePoint)
        {
            using (var session = GetSession())
            {
                // Only other rows (different Id) in the same facility are compared. Example: if
                // release point 7 in facility 5 has identifier "A", checking 7 with "A" returns
                // true, while checking 8 with "A" in facility 5 returns false.
                return session.Query<AgencyReleasePoint>()
                    .Where(rp => rp.Identifier == releasePoint.Identifier && rp.Id != releasePoint.Id && rp.FacilityId == releasePoint.FacilityId)
                    .Count() == 0;
            }
        }
    }
}
