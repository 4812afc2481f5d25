/*
 * Declares agency subclasses of the unit-process control approach, regulation program, control
 * device, device approach, release point, identifier and facility contact models. Only the
 * identifier subclass adds a member, an integer unit process id.
 */
using System;

namespace Eltatra.Models
{
    /// <summary>
    /// UnitProcess's flag constructor creates this type when the agency flag is true.
    /// </summary>
    public class AgencyUnitProcessControlApproach : UnitProcessControlApproach
    {
    }

    public class AgencyUnitProcessRegulationProgram : UnitProcessRegulationProgram
    {
    }

    public class AgencyUnitProcessControlDevice : EntityControlDevice
    {
    }

    public class AgencyUnitProcessControlDeviceApproach : ControlApproach
    {
    }

    public class AgencyUnitProcessReleasePoint : UnitProcessReleasePoint
    {
    }

    public class AgencyUnitProcessIdentifier : Identifier
    {
       
        public  virtual Int32 UnitProcessId { get; set; }
    }

    public class AgencyFacilityContact : FacilityContactModel
    {
       
    }
}
