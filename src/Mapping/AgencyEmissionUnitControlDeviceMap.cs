/*
 * Completes the generic control-device link mapping for emission units with the table, the key,
 * and the column that names the owning control approach.
 */
using Eltatra.Models;

namespace Eltatra.Mapping;

public class AgencyEmissionUnitControlDeviceMap : EntityControlDeviceMap<AgencyEmissionUnitControlDevice>
{
    public AgencyEmissionUnitControlDeviceMap()
    {
        Table("M_EMIS_UNIT_CTRL_DEVC");

        Id(x => x.Id).Column("EMIS_UNIT_CTRL_DEVC_ID");
        this.Map(x => x.ControlApproachId).Column("EMIS_UNIT_CTRL_APCH_ID");
    }
}
