/*
 * Maps read-side list rows for emission units from P_EMIS_UNIT, with identifier, description,
 * status, type and the owning facility. PublicUnitProcessListItemMap references this type, so
 * loading process lists loads these units too.
 */
using FluentNHibernate.Mapping;
using Eltatra.Models;

namespace Eltatra.Mapping
{
    public class PublicEmissionUnitListItemMap : ClassMap<PublicEmissionUnitListItem>
    {
        public PublicEmissionUnitListItemMap()
        {
            Table("P_EMIS_UNIT");
            Id(x => x.Id).Column("EMIS_UNIT_ID");
            Map(x => x.Identifier).Column("EMIS_UNIT_IDEN");
            Map(x => x.Description).Column("UNIT_DESC");
            // FAC_SITE_ID feeds both FacilityId and the Facility reference; both read the same
            // column, only FacilityId writes it.
            Map(x => x.FacilityId).Column("FAC_SITE_ID");
            // Eager loading brings the facility in with each unit, so list rows need no later
            // fetch to show facility data.
            References<PublicFacilityModel>(x => x.Facility, "FAC_SITE_ID").Not.LazyLoad().ReadOnly();
            Map(x => x.StatusCode).Column("E_UNIT_STAT_CD");
            Map(x => x.StatusEffectiveDate).Column("UNIT_STAT_CD_DATE");
            Map(x => x.TypeCode).Column("E_UNIT_TYPE_CD");
        }
    }
}
