using System.Collections.Generic;

namespace Eltatra.Models
{
    /// <summary>
    /// The control devices of a unit process and their links to its control approach.
    /// </summary>
    public class UnitProcessControlDevice : EntityControlDevice
    {
        public virtual List<ControlDeviceModel> ControlDevices { get; set; }
        public virtual List<EntityControlDevice> EntityControlDevices { get; set; }

        public UnitProcessControlDevice()
        {
            ControlDevices = new List<ControlDeviceModel>();
            EntityControlDevices = new List<EntityControlDevice>();
        }
    }
}
