/*
 * Maps program system lookup entries from A_PROG_SYS. Their code key is assigned by the
 * application, never generated, and Epa is mapped as a component.
 */
using FluentNHibernate.Mapping;
using Eltatra.Models;

namespace Eltatra.Mapping
{
    public class ProgramSystemMap : ClassMap<ProgramSystem>
    {
        public ProgramSystemMap()
        {
            Table("A_PROG_SYS");
            Id(x => x.Code).Column("A_PROG_SYS_CD").GeneratedBy.Assigned();
            Map(x => x.Description).Column("PROG_SYS_DESC");
            Component(x => x.Epa);
        }
    }
}
