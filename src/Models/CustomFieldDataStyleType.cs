#region Using Directives

#endregion

namespace Eltatra.Models
{
    /// <summary>
    /// Enumeration of custom field data style types
    /// </summary>
    public enum CustomFieldDataStyleType
    {
        /// <summary>
        /// 0 is the unset default.
        /// </summary>
        Undefined,
        /// <summary>
        /// Members are implicitly numbered, so keep their order.
        /// </summary>
        Optional,
        /// <summary>
        /// A value must be entered.
        /// </summary>
        Required,
        /// <summary>
        /// Shown but cannot be edited.
        /// </summary>
        ReadOnly,
        /// <summary>
        /// Not shown.
        /// </summary>
        Hidden
    }
}
