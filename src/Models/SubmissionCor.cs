using System;
using System.Web.Script.Serialization;

namespace Eltatra.Models
{
    /// <summary>
    /// Copy of record of a submission (SER_COR): the signed document and who signed it.
    /// </summary>
    public class SubmissionCor : BaseIdentityModel
    {
        /// <summary>
        /// Left out of JSON, as are the signed bytes: the submission holds this copy in turn.
        /// </summary>
        [ScriptIgnore]
        public virtual SubmissionDocumentModel Submission { get; set; }
        [ScriptIgnore]
        public virtual byte[] SignedContent { get; set; }
        public virtual DateTime? DateCreated { get; set; }
        public virtual UserModel CreatedBy { get; set; }

        /// <summary>
        /// Result of the last signature check; not stored.
        /// </summary>
        public virtual bool SignatureValid { get; set; }

        public SubmissionCor()
        {
        }

        public SubmissionCor(SubmissionDocumentModel submission, byte[] signedContent, DateTime dateCreated, UserModel createdBy)
        {
            Submission = submission;
            SignedContent = signedContent;
            DateCreated = dateCreated;
            CreatedBy = createdBy;
        }
    }
}
