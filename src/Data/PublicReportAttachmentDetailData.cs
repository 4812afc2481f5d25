/*
 * Loads one attachment detail by id through a short-lived NHibernate session and returns it as its
 * base ReportAttachmentDetail type.
 */
using Eltatra.Models;
using System.Linq;
using NHibernate.Linq;
using System.Data;
using NHibernate;

namespace Eltatra.Data
{    
    public class PublicReportAttachmentDetailData : BaseData<PublicReportAttachmentDetail>, IReportAttachmentDetailData
    {
        public ReportAttachmentDetail GetReportAttachmentDetail(int attachmentId)
        {
            using (ISession session = GetSession())
            {
                // First throws when no detail has this id, unlike GetReportAttachment's null.
                PublicReportAttachmentDetail attachment =  session.Query<PublicReportAttachmentDetail>().Where(d => d.Id == attachmentId).First();
                return attachment;
            }
        }
    }
}
