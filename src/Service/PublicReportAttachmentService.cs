/*
 * Saves a report attachment by casting the detail to PublicReportAttachmentDetail and creating it
 * through ReportAttachmentData.
 */
using Eltatra.Data;
using Eltatra.Models;

namespace Eltatra.Service
{
    public class PublicReportAttachmentService : ReportAttachmentService, IReportAttachmentService
    {
        public override void Save(IReportAttachmentDetail model)
        {
            ReportAttachmentData.Create((PublicReportAttachmentDetail)model);
        }
    }
}
