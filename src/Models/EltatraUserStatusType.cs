/*
 * User statuses with display texts and implicit values from Active = 0 to Deleted = 3, so
 * reordering the members changes their numbers.
 */
#region Using Directives

using System.ComponentModel;

#endregion

namespace Eltatra.Models
{
    /// <summary>
    /// Enumeration of user status types
    /// </summary>
    public enum EltatraUserStatusType
    {
        [Description("Active")]
        Active,
        [Description("Locked")]
        Locked,
        [Description("Inactive")]
        Inactive,
        [Description("Deleted")]
        Deleted
    }
}
