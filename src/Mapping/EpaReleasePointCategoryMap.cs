/*
 * Maps release point category lookups from E_REL_PT_TYPE by an assigned code, using the same table
 * and columns as EpaReleasePointTypeMap.
 */
using FluentNHibernate.Mapping;
using Eltatra.Models;

namespace Eltatra.Mapping
{
    public class EpaReleasePointCategoryMap:ClassMap<EpaReleasePointCategory>
    {
        public EpaReleasePointCategoryMap()
        {
            this.Table("E_REL_PT_TYPE");

            this.Id(x => x.Code).Column("E_REL_PT_TYPE_CD").GeneratedBy.Assigned();
            this.Map(x => x.Description).Column("REL_PT_TYPE_DESC");
            
            this.Component<EpaCode>(x => x.Epa);
        }
    }
}
