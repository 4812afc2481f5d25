namespace Eltatra.Models
{
    /// <summary>
    /// Attachment metadata stored inline in the attachment row.
    /// </summary>
    public class ReportAttachmentComponent : BaseModel
    {
        public virtual int ReportId { get; set; }
        public virtual string Name { get; set; }
        public virtual string Description { get; set; }
        public virtual string MimeType { get; set; }
    }
}
