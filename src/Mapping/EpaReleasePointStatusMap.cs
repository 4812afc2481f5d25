/*
 * Maps release point status lookups from E_REL_PT_STAT by an assigned code, with a description and
 * the EpaCode component.
 */
using FluentNHibernate.Mapping;
using Eltatra.Models;

namespace Eltatra.Mapping
{
    public class EpaReleasePointStatusMap:ClassMap<EpaReleasePointStatus>
    {
        public EpaReleasePointStatusMap()
        {
            this.Table("E_REL_PT_STAT");

            this.Id(x => x.Code).Column("E_REL_PT_STAT_CD").GeneratedBy.Assigned();

            this.Map(x => x.Description).Column("REL_PT_STAT_DESC");
            
            this.Component<EpaCode>(x => x.Epa);
        }
    }
}
