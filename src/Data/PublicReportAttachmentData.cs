/*
 * Reads the attachments and related ids for a report through NHibernate LINQ queries. Each method
 * opens its own session and runs its query to a result (ToList, First or FirstOrDefault) before
 * the session is disposed. Attachments are linked to a PublicReportModel by its Id, not by the
 * report id the caller passes.
 */
using System.Linq;
using NHibernate.Linq;
using Eltatra.Models;
using NHibernate;

namespace Eltatra.Data
{    
    public class PublicReportAttachmentData : BaseData<ReportAttachment>, IReportAttachmentData
    {

        /// <summary>
        /// Joins PublicReportModel rows whose ReportId matches to the attachments whose
        /// Attachment.ReportId equals that row's Id. Distinct removes repeats the join can produce,
        /// and the results come back typed as the ReportAttachment base.
        /// </summary>
        public System.Collections.Generic.List<ReportAttachment> GetReportAttachments(int reportId)
        {
            using (ISession session = GetSession())
            {
                var results = from d in session.Query<PublicReportModel>()
                              join r in session.Query<PublicReportAttachment>()
                                on d.Id equals r.Attachment.ReportId
                              where d.ReportId == reportId
                              select new
                              {
                                  d = d,
                                  r = r
                              };


                return results.Select(x => x.r).Distinct().ToList<ReportAttachment>();
            }
        }

        /// <summary>
        /// Returns null when no attachment has this id.
        /// </summary>
        public ReportAttachment GetReportAttachment(int attachmentId)
        {
            using (ISession session = GetSession())
            {
                return session.Query<PublicReportAttachment>().Where(d => d.Id == attachmentId).FirstOrDefault();
            }
        }

        /// <summary>
        /// Maps a report id to the PublicReportModel Id used in GetReportAttachments' join, and
        /// throws if no row matches, since it uses First.
        /// </summary>
        public int GetReportAttachmentReportId(int reportId)
        {
            using (ISession session = GetSession())
            {
                return session.Query<PublicReportModel>().Where(d => d.ReportId == reportId).Select(d => d.Id).First();
            }
        }

    }
}
