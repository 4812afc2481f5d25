namespace Eltatra.Models
{
    /// <summary>
    /// Enumeration of submission document statuses.
    /// </summary>
    public enum SubmissionDocumentStatus
    {
        /// <summary>
        /// The status of a submissions document is undefined.
        /// </summary>
        Undefined,

        /// <summary>
        /// The submission document has been transitioned to the EIS submission document port.
        /// </summary>
        Initiated,

        /// <summary>
        /// A repudiation on the submission document has been requested.
        /// </summary>
        RepudiationRequested,

        /// <summary>
        /// A repudiation on the submission document has been accepted.
        /// </summary>
        Repudiated,

        /// <summary>
        /// The repudiation has been processed by the agency.
        /// </summary>
        Submitted
    }
}
