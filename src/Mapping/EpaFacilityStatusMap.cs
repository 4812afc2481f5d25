/*
 * Maps facility site status lookups from E_FAC_SITE_STAT by an assigned code, with a description
 * and the EpaCode component.
 */
using FluentNHibernate.Mapping;
using Eltatra.Models;

namespace Eltatra.Mapping
{
    public class EpaFacilityStatusMap : ClassMap<EpaFacilityStatus>
    {
        public EpaFacilityStatusMap()
        {
            this.Table("E_FAC_SITE_STAT");
            this.Id(x => x.Code).Column("E_FAC_SITE_STAT_CD").GeneratedBy.Assigned();

            this.Map(x => x.Description).Column("FAC_SITE_STAT_DESC");

            this.Component<EpaCode>(x => x.Epa);
        }
    }
}
