#region Using Directives

#endregion

namespace Eltatra.Models
{
    /// <summary>
    /// Enumeration of contact method types
    /// </summary>
    public enum ContactMethodType
    {
        /// <summary>
        /// The first member is 0, so a default or unset value reads as Undefined.
        /// </summary>
        Undefined,
        /// <summary>
        /// Values are implicit, so reordering members changes their stored numbers.
        /// </summary>
        Other,
        /// <summary>
        /// Email value.
        /// </summary>
        Email,
        /// <summary>
        /// Fax value.
        /// </summary>
        Fax,
        /// <summary>
        /// Phone value.
        /// </summary>
        Phone,
        /// <summary>
        /// Mobile value.
        /// </summary>
        Mobile
    } ;
}
