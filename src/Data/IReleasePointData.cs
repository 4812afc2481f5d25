#region Using Directives

using System.Collections.Generic;
using Eltatra.Models;

#endregion

namespace Eltatra.Data
{
    /// <summary>
    /// Data interface for ReleasePointData
    /// </summary>
    public interface IReleasePointData : IBaseData
    {
        /// <summary>
        /// Gets an instance of ReleasePoint by the given release point id.
        /// </summary>
        /// <param name="id">release point id</param>
        /// <returns>an instance of ReleasePoint</returns>
        ReleasePoint GetReleasePoint(int id);

        /// <summary>
        /// Gets a list of release points by the given facility id.
        /// </summary>
        /// <param name="facilityId">the primary key of the facility</param>
        /// <returns>list of release points</returns>
        List<ReleasePoint> GetReleasePointsByFacility(int facilityId);

        /// <summary>
        /// Gets a list of release points by the given report id.
        /// It filters on the following properties: ReportId = @reportId AND 
        /// ReleasePoint.CreateReportId = @createReportId
        /// </summary>
        /// <param name="reportId">report id</param>
        /// <returns>list of release points</returns>
        List<ReleasePoint> GetReleasePointsByReport(int reportId);

        /// <summary>
        /// Gets a list of release points by the given unit process.
        /// </summary>
        /// <param name="unitProcessId">unit process id</param>
        /// <returns>list of release points</returns>
        List<ReleasePoint> GetReleasePointsByUnitProcess(int unitProcessId);

        /// <summary>
        /// Returns release points reached through the unit processes of the given emission unit.
        /// </summary>
        List<ReleasePoint> GetReleasePointsByEmissionUnit(int emissionUnitId);

        /// <summary>
        /// Returns the facility's master release points, which are not tied to one report year.
        /// </summary>
        List<ReleasePoint> GetMasterReleasePoints(int facilityId);

        /// <summary>
        /// Determines whether can delete since contained entity/unit record may exist on
        /// other reports.
        /// 
        /// 1) Delete the release older than the reporting period
        /// 2) Delete the release unit process and process emission by the latest reporting period
        /// 3) Remove the release entity, which then cascade removes entity control device and physical
        /// 
        /// Rule: Can only delete the release point if its associated unit process's latest 
        /// reporting period is the current reporting period.
        /// 
        /// </summary>
        /// <param name="id">release point id</param>
        /// <returns>true if can delete; otherwise false</returns>
        bool CanDelete(int id);

        /// <summary>
        /// True when no other release point in the same scope shares this identifier.
        /// </summary>
        bool IsIdentifierUnique(ReleasePoint releasePoint);
    }
}
