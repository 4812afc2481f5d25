/*
 * Maps unit process list rows from P_UNIT_PROC, with identifier, description and last emissions
 * year, and eagerly loads the emission unit and source classification.
 */
using FluentNHibernate.Mapping;
using Eltatra.Models;

namespace Eltatra.Mapping
{
    public class PublicUnitProcessListItemMap : ClassMap<PublicUnitProcessListItem>
    {
        public PublicUnitProcessListItemMap()
        {
            Table("P_UNIT_PROC");
            Id(x => x.Id).Column("UNIT_PROC_ID");
            Map(x => x.Identifier).Column("UNIT_PROC_IDEN");
            Map(x => x.Description).Column("PROC_DESC");
            Map(x => x.LastEmissionsYear).Column("FINAL_EMIS_YEAR");
            References<PublicEmissionUnitListItem>(x => x.EmissionUnit, "EMIS_UNIT_ID").Not.LazyLoad();
            // Scc reads E_SRC_CLASS_CD, the column AgencyUnitProcessMap stores as
            // UnitProcessClassCode.
            References(x => x.Scc, "E_SRC_CLASS_CD").Not.LazyLoad();
        }
    }
}
