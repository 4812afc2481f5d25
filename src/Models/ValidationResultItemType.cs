namespace Eltatra.Models
{
    /// <summary>
    /// Enumeration of validation result item types.
    /// </summary>
    public enum ValidationResultItemType
    {
        /// <summary>
        /// Undefined validation result
        /// </summary>
        Undefined,

        /// <summary>
        /// Warning
        /// </summary>
        Warning,

        /// <summary>
        /// Error 
        /// </summary>
        Error
    }
}
