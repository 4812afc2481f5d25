/*
 * Gives a narrow mapping over M_UNIT_PROC that loads only a few columns plus two eager references.
 */
using FluentNHibernate.Mapping;
using Eltatra.Models;

namespace Eltatra.Mapping;

public class AgencyUnitProcessListItemMap : ClassMap<AgencyUnitProcessListItem>
{
    public AgencyUnitProcessListItemMap()
    {
        Table("M_UNIT_PROC");
        Id(x => x.Id).Column("UNIT_PROC_ID");
        this.Map(x => x.Identifier).Column("UNIT_PROC_IDEN");
        this.Map(x => x.Description).Column("PROC_DESC");
        this.Map(x => x.LastEmissionsYear).Column("FINAL_EMIS_YEAR");
        // Not.LazyLoad loads the referenced emission unit at once instead of as a proxy, so it
        // stays usable after the session closes; the classification code reference below works the
        // same way.
        References<AgencyEmissionUnitListItem>(x => x.EmissionUnit, "EMIS_UNIT_ID").Not.LazyLoad();
        References(x => x.Scc, "E_SRC_CLASS_CD").Not.LazyLoad();
    }
}
