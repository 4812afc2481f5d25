/*
 * Defines an abstract attachment base that creates its ReportAttachmentComponent on construction,
 * and an agency subtype that adds no members.
 */
namespace Eltatra.Models
{
    #region Delegates

    #endregion

    #region Exported Classes

    public abstract class ReportAttachment : BaseIdentityModel
    {
        #region Events

        #endregion

        #region Private Fields

        private ReportAttachmentComponent _attachment;

        #endregion

        #region Protected Fields

        #endregion

        #region Public Properties

        public virtual ReportAttachmentComponent Attachment
        {
            get { return _attachment; }
            set { _attachment = value; }
        }

        #endregion

        #region Constructors

        public ReportAttachment()
        {
            // Attachment is non-null after construction, so subclasses and callers can set its
            // fields directly unless someone later assigns null.
            Attachment = new ReportAttachmentComponent();
        }

        #endregion
    }

    public class AgencyReportAttachment : ReportAttachment
    {
    }

    #endregion
}
