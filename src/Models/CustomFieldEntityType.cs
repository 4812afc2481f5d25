/*
 * Lists the entity kinds that custom fields belong to, each with an explicit number and a display
 * text.
 */
#region Using Directives

using System.ComponentModel;

#endregion

namespace Eltatra.Models
{
    /// <summary>
    /// Enumeration of entity types that custom fields belong to
    /// </summary>
    public enum CustomFieldEntityType
    {
        /// <summary>
        /// Explicit values keep each stored number tied to the same name even if members are
        /// reordered.
        /// </summary>
        [Description("Undefined")]
        Undefined = 0,
        [Description("Reporting Period")]
        ReportingPeriod = 1,
        [Description("Unit Process")]
        UnitProcess = 2,
        [Description("Emission Unit")]
        EmissionUnit = 3,
        [Description("Control Device")]
        ControlDevice = 4,
        [Description("Release Point")]
        ReleasePoint = 5,
        [Description("Facility")]
        Facility = 6,
        [Description("Process Emission")]
        ProcessEmission = 7,
        /// <summary>
        /// Its value of 8 is distinct from Facility's 6, so any switch on this type treats the two
        /// as different kinds.
        /// </summary>
        [Description("Agency Facility")]
        AgencyFacility = 8
    }
}
