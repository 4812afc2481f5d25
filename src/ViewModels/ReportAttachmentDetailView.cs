/*
 * Chooses the concrete attachment-detail item from the session's current user. Agency users get
 * AgencyReportAttachmentDetail and everyone else gets PublicReportAttachmentDetail, decided once
 * at construction.
 */
using System.Web.Mvc;
using Eltatra.Models;
using Eltatra.Utility;

namespace Eltatra.ViewModels
{
    public class ReportAttachmentDetailView : ItemView<ReportAttachmentDetail>
    {
        public ReportAttachmentDetailView()
        {
            if (SessionUtility.CurrentUser.IsAgencyUser())
            {
                Item = new AgencyReportAttachmentDetail();
            }
            else
            {
                Item = new PublicReportAttachmentDetail();
            }

        }
    }
}
