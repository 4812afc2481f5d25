namespace Eltatra.Models
{
    /// <summary>
    /// Interface for report attachments.
    /// </summary>
    public interface IReportAttachmentDetail
    {

        #region Properties

        /// <summary>
        /// Attachment record that this content belongs to.
        /// </summary>
        ReportAttachmentComponent Attachment
        {
            // Settable so the detail can be attached to its record.
            get; set;
        }

        /// <summary>
        /// Gets or sets a byte array
        /// </summary>
        byte[] Content
        {
            // The full file body is held in memory.
            get; set;
        }

        #endregion

    }
}
