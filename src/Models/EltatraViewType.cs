namespace Eltatra.Models
{
    /// <summary>
    /// Enumeration of application view types
    /// </summary>
    public enum EltatraViewType
    {
        /// <summary>
        /// 0 is the unset default.
        /// </summary>
        Undefined,
        /// <summary>
        /// Public view.
        /// </summary>
        Public,
        /// <summary>
        /// Agency view.
        /// </summary>
        Agency
    }
}
