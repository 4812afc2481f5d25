/*
 * Completes the generic control-approach mapping for unit processes with the table, the key and
 * the owning unit-process column; the shared approach columns come from the base.
 */
using FluentNHibernate.Mapping;
using Eltatra.Models;

namespace Eltatra.Mapping;

public class AgencyUnitProcessControlApproachMap : ControlApproachMap<AgencyUnitProcessControlApproach>
{
    public AgencyUnitProcessControlApproachMap()
    {
        Table("M_UNIT_PROC_CTRL_APCH");

        Id(x => x.Id).Column("UNIT_PROC_CTRL_APCH_ID");
        this.Map(x => x.UnitProcessId).Column("UNIT_PROC_ID");
    }
}
