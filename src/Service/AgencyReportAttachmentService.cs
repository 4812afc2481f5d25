/*
 * Saves an agency report attachment by casting the given detail to AgencyReportAttachmentDetail
 * and passing it to ReportAttachmentData.Create.
 */
using Eltatra.Models;
using Eltatra.Utility;
using Eltatra.Data;

namespace Eltatra.Service
{
    public class AgencyReportAttachmentService : ReportAttachmentService, IReportAttachmentService
    {
        public override void Save(IReportAttachmentDetail model)
        {
            ReportAttachmentData.Create((AgencyReportAttachmentDetail)model);
        }
    }
}
