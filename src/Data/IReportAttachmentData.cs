#region Using Directives

using Eltatra.Models;
using System.Collections.Generic;

#endregion

namespace Eltatra.Data
{
    /// <summary>
    /// Data interface for ReportAttachmentData
    /// </summary>
    public interface IReportAttachmentData : IBaseData
    {
        /// <summary>
        /// Gets a report attachment by the given report attachment id.
        /// </summary>
        /// <param name="attachmentId">primary key of the report attachment</param>
        /// <returns>report attachment</returns>
        ReportAttachment GetReportAttachment(int attachmentId);

        /// <summary>
        /// Gets a list of report attachments by the given report id.
        /// </summary>
        /// <param name="reportId">report id</param>
        /// <returns>list of report attachments</returns>
        List<ReportAttachment> GetReportAttachments(int reportId);

        /// <summary>
        /// Takes a report id and returns the report id that holds its attachments, which can differ
        /// from the id passed in.
        /// </summary>
        int GetReportAttachmentReportId(int reportId);
    }
}
