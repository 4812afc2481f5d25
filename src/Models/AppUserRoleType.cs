/*
 * Role flags in which each single role is its own power of two, so several roles combine into one
 * value with bitwise OR.
 */
#region Using Directives

using System;
using System.ComponentModel;

#endregion

namespace Eltatra.Models
{
    /// <summary>
    /// Enumeration of application user roles
    /// </summary>
    [Flags]
    public enum AppUserRoleType
    {
        /// <summary>
        /// Zero means no role, and HasFlag(Undefined) is true for every value.
        /// </summary>
        Undefined = 0,
        [Description("Viewer")]
        FacilityViewer = 2,
        [Description("Editor")]
        FacilityEditor = 4,
        [Description("Submitter")]
        FacilitySubmitter = 8,
        [Description("Administrator")]
        FacilityAdmin = 16,
        /// <summary>
        /// Descriptions repeat the facility texts, so a Description alone does not tell agency and
        /// facility roles apart.
        /// </summary>
        [Description("Viewer")]
        AgencyViewer = 32,
        [Description("Editor")]
        AgencyEditor = 64,
        [Description("Acceptor")]
        AgencyAcceptor = 128,
        [Description("Submitter")]
        AgencySubmitter = 256,
        [Description("Administrator")]
        AgencyAdmin = 512,
        /// <summary>
        /// This is 2+4+8+16 = 30, so (role &amp; Facility) != 0 when any facility role is set.
        /// </summary>
        Facility = FacilityViewer | FacilityEditor | FacilitySubmitter | FacilityAdmin,
        /// <summary>
        /// This is 32+64+128+256+512 = 992, which shares no bit with Facility.
        /// </summary>
        Agency = AgencyViewer | AgencyEditor | AgencyAcceptor | AgencySubmitter | AgencyAdmin
    }
}
