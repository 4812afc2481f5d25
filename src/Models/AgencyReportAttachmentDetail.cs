/*
 * Attachment detail that pairs a ReportAttachmentComponent with raw byte content. Both
 * constructors create the component, and Content stays null until it is set.
 */
namespace Eltatra.Models
{
    #region Delegates

    #endregion

    #region Exported Classes

    public class ReportAttachmentDetail : BaseIdentityModel, IReportAttachmentDetail
    {
        #region Events

        #endregion

        #region Private Fields

        private ReportAttachmentComponent _attachment;
        /// <summary>
        /// Raw attachment bytes. The getter and setter pass the same array reference, so later
        /// changes to the array show through.
        /// </summary>
        private byte[] _content;
        
        #endregion

        #region Protected Fields

        #endregion

        #region Public Properties

        public virtual ReportAttachmentComponent Attachment
        {
            get { return _attachment; }
            set { _attachment = value; }
        }

        public virtual byte[] Content
        {
            get { return _content; }
            set { _content = value; }
        }

        #endregion

        #region Constructors

        public ReportAttachmentDetail()
        {
            Attachment = new ReportAttachmentComponent();
        }

        /// <summary>
        /// Passes id to the base class and, like the parameterless constructor, creates a new
        /// component.
        /// </summary>
        public ReportAttachmentDetail(int id)
            : base(id)
        {
            Attachment = new ReportAttachmentComponent();
        }

        #endregion
    }

    public class AgencyReportAttachmentDetail : ReportAttachmentDetail
    {
    }

    #endregion
}
