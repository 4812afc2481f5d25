using System.Linq;
using NHibernate.Linq;
using Eltatra.Models;

namespace Eltatra.Data
{
    public class AgencyReportAttachmentDetailData : BaseData<AgencyReportAttachmentDetail>, IReportAttachmentDetailData
    {
        /// <summary>
        /// Fetches attachment detail based on attachment Id
        /// </summary>
        /// <param name="attachmentId">ID of the attachment whose details are to be fetched</param>
        /// <returns>Attachment detail</returns>
        public ReportAttachmentDetail GetReportAttachmentDetail(int attachmentId)
        {
            using (var session = GetSession())
            {
                // First throws when no detail row matches the id, so callers get an exception
                // rather than null for an unknown attachment.
                var result = session.Query<AgencyReportAttachmentDetail>().Where(d => d.Id == attachmentId).First();
                return result;
            }
        }
    }
}
