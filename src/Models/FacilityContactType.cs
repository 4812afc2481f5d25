#region Using Directives

#endregion

namespace Eltatra.Models
{
    /// <summary>
    /// Enumeration of contact types for a facility
    /// </summary>
    public enum FacilityContactType
    {
        /// <summary>
        /// 0 is the unset default.
        /// </summary>
        Undefined,
        /// <summary>
        /// Used with GetFacilityContact to pick one contact per type.
        /// </summary>
        Compliance,
        /// <summary>
        /// Emissions contact.
        /// </summary>
        Emissions,
        /// <summary>
        /// Permit contact.
        /// </summary>
        Permit
    }
}
