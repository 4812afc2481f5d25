/*
 * Chooses the concrete attachment item from the session's current user. Agency users get
 * AgencyReportAttachment and all others get PublicReportAttachment, decided at construction.
 */
using System.Web.Mvc;
using Eltatra.Models;
using Eltatra.Utility;

namespace Eltatra.ViewModels
{
    public class ReportAttachmentEditView : ItemView<ReportAttachment>
    {
        public ReportAttachmentEditView()
        {
            if (SessionUtility.CurrentUser.IsAgencyUser())
            {
                Item = new AgencyReportAttachment();
            }
            else
            {
                Item = new PublicReportAttachment();
            }

        }
    }
}
