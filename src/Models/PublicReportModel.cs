using System;

namespace Eltatra.Models
{
    /// <summary>
    /// Facility side of a report (P_FAC_EMIS_RPT): ready and submitted indicators are 1 or 0.
    /// </summary>
    public class PublicReportModel : BaseIdentityModel
    {
        public virtual int ReportId { get; set; }
        public virtual DateTime? ReportSubmissionDate { get; set; }
        public virtual int ReadyIndicator { get; set; }
        public virtual int SubmittedIndicator { get; set; }

        /// <summary>
        /// True when the report is marked ready for submission.
        /// </summary>
        public virtual bool IsReady
        {
            get { return ReadyIndicator == 1; }
        }
    }
}
