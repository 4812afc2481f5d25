#region Using Directives

using Eltatra.Models;

#endregion

namespace Eltatra.Data
{
    /// <summary>
    /// Data interface for ReportAttachmentDetailData
    /// </summary>
    public interface IReportAttachmentDetailData : IBaseData
    {
        /// <summary>
        /// Gets a report attachment detail by the given report attachment id.
        /// </summary>
        /// <param name="attachmentId">primary key of the report attachment</param>
        /// <returns>report attachment detail</returns>
        ReportAttachmentDetail GetReportAttachmentDetail(int attachmentId);
    }
}
