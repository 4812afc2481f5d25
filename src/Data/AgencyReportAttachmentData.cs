using System.Collections.Generic;
using System.Linq;
using Eltatra.Models;
using NHibernate;
using NHibernate.Linq;

namespace Eltatra.Data
{
    public class AgencyReportAttachmentData : BaseData<ReportAttachment>, IReportAttachmentData
    {

        /// <summary>
        /// Returns all report attachments for the report Id
        /// </summary>
        /// <param name="reportId">ID of the Point source report</param>
        /// <returns>
        /// Collection of Point source report attachments
        /// </returns>
        public List<ReportAttachment> GetReportAttachments(int reportId)
        {
            // The session is disposed on leaving, so the list is materialized with ToList inside
            // the block.
            using (ISession session = GetSession())
            {
                // Joins reports to their attachments and keeps only the requested report; Distinct
                // drops duplicate rows from the join, and an unknown report id gives an empty
                // list.
                return session.Query<AgencyReport>().Join(session.Query<AgencyReportAttachment>(), d => d.Id, r => r.Attachment.ReportId, (d, r) => new { d, r })
                     .Where(w => w.d.Id == reportId)
                     .Select(s => s.r).Distinct<ReportAttachment>().ToList();
            }
        }


        /// <summary>
        /// Returns a single report attachment corresponding to the ID
        /// </summary>
        /// <param name="attachmentId">ID of the point source report attachment</param>
        /// <returns>A single point source report attachment</returns>
        public ReportAttachment GetReportAttachment(int attachmentId)
        {
            using (ISession session = GetSession())
            {
                // FirstOrDefault returns null when no attachment has this id.
                return session.Query<AgencyReportAttachment>().Where(d => d.Id == attachmentId).FirstOrDefault();
            }
        }


        /// <summary>
        /// Returns report Id for a specified report attachment
        /// </summary>
        /// <param name="reportId">attachmentId whose report Id is to be returned</param>
        /// <returns>ReportId of the attachment</returns>
        public int GetReportAttachmentReportId(int reportId)
        {
            // The argument is returned as is; no lookup is made.
            return reportId;
        }


    }
}
