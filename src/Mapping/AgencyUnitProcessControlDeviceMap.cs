/*
 * Completes the generic control-device link mapping for unit processes with the table, the key,
 * and the column naming the owning control approach.
 */
using Eltatra.Models;

namespace Eltatra.Mapping;

public class AgencyUnitProcessControlDeviceMap : EntityControlDeviceMap<AgencyUnitProcessControlDevice>
{
    public AgencyUnitProcessControlDeviceMap()
    {
        Table("M_UNIT_PROC_CTRL_DEVC");

        Id(x => x.Id).Column("UNIT_PROC_CTRL_DEVC_ID");
        this.Map(x => x.ControlApproachId).Column("UNIT_PROC_CTRL_APCH_ID");
    }
}
