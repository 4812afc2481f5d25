/*
 * Maps link rows between unit processes and release points. Each row holds both ids and the
 * average percent of emissions for that pairing.
 */
using FluentNHibernate.Mapping;
using Eltatra.Models;

namespace Eltatra.Mapping;

public class AgencyUnitProcessReleasePointMap : ClassMap<AgencyUnitProcessReleasePoint>
{
    public AgencyUnitProcessReleasePointMap()
    {
        Table("M_UNIT_PROC_REL_PT");

        Id(x => x.Id).Column("UNIT_PROC_REL_PT_ID");
        this.Map(x => x.UnitProcessId).Column("UNIT_PROC_ID");
        this.Map(x => x.ReleasePointId).Column("REL_PT_ID");
        this.Map(x => x.AvgPctEmission).Column("AVG_PCT_EMIS");
    }
}
