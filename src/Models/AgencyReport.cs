using System;
using System.Linq;
using NHibernate;
using NHibernate.Linq;

namespace Eltatra.Models
{
    /// <summary>
    /// A facility's emissions report for one year (Number), kept by the agency. Status is not
    /// stored; LoadReportStatus works it out from the report's dates and its public copy.
    /// </summary>
    public class AgencyReport : BaseIdentityModel
    {
        public virtual int Number { get; set; }
        public virtual int FacilityId { get; set; }
        public virtual DateTime StartDate { get; set; }
        public virtual DateTime EndDate { get; set; }
        public virtual DateTime DueDate { get; set; }

        /// <summary>
        /// 1 when the report is published to the facility, else 0.
        /// </summary>
        public virtual int IsPublished { get; set; }
        public virtual DateTime? ReceivedDate { get; set; }
        public virtual DateTime? LoadDate { get; set; }
        public virtual DateTime? CompleteDate { get; set; }
        public virtual DateTime? EisSubmissionDate { get; set; }

        public virtual ReportStatus Status { get; set; }
        public virtual PublicReportModel PublicReport { get; set; }

        /// <summary>
        /// True while the facility may edit the report.
        /// </summary>
        public virtual bool IsInProcess
        {
            get { return Status == ReportStatus.InProcess || Status == ReportStatus.BeingAmended; }
        }

        /// <summary>
        /// Sets the report's Status: not published; completed; under review once loaded; not
        /// started while it has no public copy; submitted while the public copy is marked
        /// submitted; being amended when it was received before but is open again; else in process.
        /// </summary>
        public static void LoadReportStatus(ISession session, AgencyReport report)
        {
            if (report.IsPublished != 1)
            {
                report.Status = ReportStatus.NotPublished;
            }
            else if (report.CompleteDate.HasValue)
            {
                report.Status = ReportStatus.Completed;
            }
            else if (report.LoadDate.HasValue)
            {
                report.Status = ReportStatus.UnderReview;
            }
            else
            {
                int reportId = report.Id;
                PublicReportModel publicReport = session.Query<PublicReportModel>().FirstOrDefault(p => p.ReportId == reportId);
                if (publicReport == null)
                {
                    report.Status = ReportStatus.NotStarted;
                }
                else if (publicReport.SubmittedIndicator == 1)
                {
                    report.Status = ReportStatus.Submitted;
                }
                else if (report.ReceivedDate.HasValue)
                {
                    report.Status = ReportStatus.BeingAmended;
                }
                else
                {
                    report.Status = ReportStatus.InProcess;
                }
            }
        }
    }
}
