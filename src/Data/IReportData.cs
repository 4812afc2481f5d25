/*
 * Declares report data operations on top of the base data contract: generating an emissions
 * report, counting, listing and loading submitted reports, emission totals per facility, emission
 * unit or release point, and review and start steps.
 */
#region Using Directives

using System.Collections.Generic;
using Eltatra.Models;

#endregion

namespace Eltatra.Data
{
    /// <summary>
    /// Data interface for ReportData
    /// </summary>
    public interface IReportData : IBaseData
    {
        int GenerateEmissionsReport(AgencyReport report);

        int GetSubmittedReportsCount();

        List<TotalEmissionsReportModel> GetTotalEmissionsByEmissionUnit(int reportId);

        List<TotalEmissionsReportModel> GetTotalEmissionsByFacility(int reportId);

        List<TotalEmissionsReportModel> GetTotalEmissionsByReleasePoint(int reportId);

        List<SubmittedReports> GetSubmittedReports();

        /// <summary>
        /// The int result comes with an error flag in isError, which the method must assign before
        /// any normal return.
        /// </summary>
        int LoadSubmittedReports(List<int> SelectedReports, out bool isError);

        bool CompleteReview(int reportId);

        bool StartReport(int reportId);

        List<int> GetStageableReportingYears();
    }
}
