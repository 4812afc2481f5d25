namespace Eltatra.Models
{
    /// <summary>
    /// Enumeration of event types
    /// </summary>
    public enum EventType
    {
        /// <summary>
        /// 0 is the unset default.
        /// </summary>
        Undefined,
        /// <summary>
        /// Authentication event.
        /// </summary>
        Auth,
        /// <summary>
        /// Audit record, as written by IBaseService.Audit.
        /// </summary>
        Audit,
        /// <summary>
        /// Informational event.
        /// </summary>
        Info,
        /// <summary>
        /// Error event.
        /// </summary>
        Error
    }
}
