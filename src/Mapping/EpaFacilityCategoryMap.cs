/*
 * Maps facility category lookups from E_FAC_CATG by an assigned code, carrying both a name and a
 * description plus the EpaCode component.
 */
using FluentNHibernate.Mapping;
using Eltatra.Models;

namespace Eltatra.Mapping
{
    public class EpaFacilityCategoryMap : ClassMap<EpaFacilityCategory>
    {
        public EpaFacilityCategoryMap()
        {
            this.Table("E_FAC_CATG");

            this.Id(x => x.Code).Column("E_FAC_CATG_CD").GeneratedBy.Assigned();

            this.Map(x => x.Description).Column("FAC_CATG_DESC");
            this.Map(x => x.Name).Column("FAC_CATG_NAME");

            this.Component<EpaCode>(x => x.Epa);
        }
    }
}
