#region Using Directives
#endregion

namespace Eltatra.Models
{
    /// <summary>
    /// Enumeration of custom field data types
    /// </summary>
    public enum CustomFieldDataType
    {
        /// <summary>
        /// 0 is the unset default.
        /// </summary>
        Undefined,
        /// <summary>
        /// Implicit numbering, so keep the order.
        /// </summary>
        Boolean,
        /// <summary>
        /// Numeric value.
        /// </summary>
        Numeric,
        /// <summary>
        /// Free text.
        /// </summary>
        String,
        /// <summary>
        /// Value chosen from a list.
        /// </summary>
        List,
        /// <summary>
        /// Date value.
        /// </summary>
        Date
    }
}
