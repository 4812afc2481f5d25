using System;

namespace Eltatra.Models
{
    /// <summary>
    /// Report document generated for submission (SER_SUBM), with its status and signed copy.
    /// </summary>
    public class SubmissionDocumentModel : BaseIdentityModel
    {
        public virtual int ReportId { get; set; }
        public virtual string Number { get; set; }
        public virtual string Name { get; set; }
        public virtual string ContenType { get; set; }
        public virtual byte[] UnsignedContent { get; set; }
        public virtual DateTime GeneratedOn { get; set; }
        public virtual DateTime? SignedOn { get; set; }
        public virtual SubmissionDocumentStatus Status { get; set; }
        public virtual int SubmittinguserId { get; set; }

        /// <summary>
        /// Loaded separately from SubmittinguserId.
        /// </summary>
        public virtual UserModel SubmittingUser { get; set; }

        /// <summary>
        /// Signed copy of record; loaded separately.
        /// </summary>
        public virtual SubmissionCor SubmissionCor { get; set; }
    }
}
