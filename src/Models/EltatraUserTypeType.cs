namespace Eltatra.Models
{
    /// <summary>
    /// Enumeration of user type types
    /// </summary>
    public enum EltatraUserTypeType
    {
        /// <summary>
        /// 0 is the unset default.
        /// </summary>
        Undefined,
        /// <summary>
        /// Facility user.
        /// </summary>
        Facility,
        /// <summary>
        /// Agency user.
        /// </summary>
        Agency,
        /// <summary>
        /// System user.
        /// </summary>
        System
    }
}
