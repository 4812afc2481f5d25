/*
 * Completes the generic control-approach mapping for emission units with the table, the key column
 * and the owning unit's id.
 */
using Eltatra.Models;

namespace Eltatra.Mapping;

public class AgencyEmissionUnitControlApproachMap : ControlApproachMap<AgencyEmissionUnitControlApproach>
{
    public AgencyEmissionUnitControlApproachMap()
    {
        Table("M_EMIS_UNIT_CTRL_APCH");

        Id(x => x.Id).Column("EMIS_UNIT_CTRL_APCH_ID");
        this.Map(x => x.EmissionUnitId).Column("EMIS_UNIT_ID");
    }
}
