/*
 * Maps A_NEWS_ITEM rows onto NewsItemModel, a titled text whose EFF_DATE and END_DATE columns are
 * held as StartDate and EndDate.
 */
using FluentNHibernate.Mapping;
using Eltatra.Models;

namespace Eltatra.Mapping
{
    public class NewsItemMap : ClassMap<NewsItemModel>
    {
        public NewsItemMap()
        {
            Table("A_NEWS_ITEM");
            this.Id(x => x.Id).Column("A_NEWS_ITEM_ID");
            this.Map(x => x.Title).Column("NEWS_ITEM_TITLE");
            this.Map(x => x.Text).Column("NEWS_ITEM_TXT");
            this.Map(x => x.StartDate).Column("EFF_DATE");
            this.Map(x => x.EndDate).Column("END_DATE");
        }
    }
}
