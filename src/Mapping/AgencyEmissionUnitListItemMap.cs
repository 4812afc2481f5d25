using FluentNHibernate.Mapping;
using Eltatra.Models;

namespace Eltatra.Mapping
{
    /// <summary>
    /// Read model for emission unit lists, mapped onto the full M_EMIS_UNIT table.
    /// </summary>
    public class AgencyEmissionUnitListItemMap : ClassMap<AgencyEmissionUnitListItem>
    {
        public AgencyEmissionUnitListItemMap()
        {
            Table("M_EMIS_UNIT");
            Id(x => x.Id).Column("EMIS_UNIT_ID");
            Map(x => x.Identifier).Column("EMIS_UNIT_IDEN");
            Map(x => x.Description).Column("UNIT_DESC");
            Map(x => x.FacilityId).Column("FAC_SITE_ID");
            // FAC_SITE_ID is mapped twice, as FacilityId and as Facility, which loads eagerly to
            // avoid per-row lazy loads; only FacilityId writes it.
            References<AgencyFacilityModel>(x => x.Facility, "FAC_SITE_ID").Not.LazyLoad().ReadOnly();
            Map(x => x.StatusCode).Column("E_UNIT_STAT_CD");
            Map(x => x.StatusEffectiveDate).Column("UNIT_STAT_CD_DATE");
            Map(x => x.TypeCode).Column("E_UNIT_TYPE_CD");
        }
    }
}
