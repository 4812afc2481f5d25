namespace Eltatra.Models
{
    /// <summary>
    /// Attachment of a facility report, without its content.
    /// </summary>
    public class PublicReportAttachment : ReportAttachment
    {
    }
}
