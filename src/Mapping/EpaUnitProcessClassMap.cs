/*
 * Maps each row of E_SRC_CLASS onto EpaUnitProcessClass, keyed by the class code, with the Epa
 * component's fields read from that same row.
 */
using FluentNHibernate.Mapping;
using Eltatra.Models;

namespace Eltatra.Mapping
{
    public class EpaUnitProcessClassMap : ClassMap<EpaUnitProcessClass>
    {
        public EpaUnitProcessClassMap()
        {
            Table("E_SRC_CLASS");
            // Assigned means NHibernate generates no key, so the caller must set Code before
            // saving.
            this.Id(x => x.Code).Column("E_SRC_CLASS_CD").GeneratedBy.Assigned();
            this.Map(x => x.DataCategory).Column("DATA_CATG");
            this.Map(x => x.Description).Column("SHORT_NAME");
            this.Map(x => x.OptGroup).Column("OPT_GROUP");
            this.Map(x => x.OptSet).Column("OPT_SET");
            this.Map(x => x.EiSelector).Column("EI_SECTOR");
            this.Map(x => x.SccLevel1).Column("SCC_LEV_ONE");
            this.Map(x => x.SccLevel2).Column("SCC_LEV_TWO");
            this.Map(x => x.SccLevel3).Column("SCC_LEV_THREE");
            this.Map(x => x.SccLevel4).Column("SCC_LEV_FOUR");
            this.Map(x => x.MapTo).Column("MAP_TO");
            this.Map(x => x.CreatedDate).Column("CREATE_DATE");
            this.Map(x => x.RevisedDate).Column("REVISED_DATE");
            // With no parts listed inline, Component maps Epa through a component map for its type
            // and stores its fields as columns of this table, not in a separate one.
            this.Component(x => x.Epa);
        }
    }
}
