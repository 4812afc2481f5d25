namespace Eltatra.Models
{
    /// <summary>
    /// Attachment of a facility report, with its content.
    /// </summary>
    public class PublicReportAttachmentDetail : ReportAttachmentDetail
    {
    }
}
