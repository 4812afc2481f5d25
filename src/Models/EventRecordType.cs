namespace Eltatra.Models
{
    /// <summary>
    /// Enumeration of event record types
    /// </summary>
    public enum EventRecordType
    {
        /// <summary>
        /// 0 is the unset default.
        /// </summary>
        Undefined,
        /// <summary>
        /// Type of the record value that is logged.
        /// </summary>
        CFRMNumber,
        /// <summary>
        /// The record holds a submission id.
        /// </summary>
        SubmissionId,
        /// <summary>
        /// The record holds a report id.
        /// </summary>
        ReportId
    }
}
