/*
 * Maps A_PAGE rows onto PageModel, giving each page a key, a display name and help text, with the
 * SEQ_NUM column held as Index.
 */
using System;
using System.Linq;
using FluentNHibernate.Mapping;
using Eltatra.Models;

namespace Eltatra.Mapping
{
    public class PageMap : ClassMap<PageModel>
    {
        public PageMap()
        {
            Table("A_PAGE");
            Id(x => x.Id).Column("A_PAGE_ID");
            this.Map(x => x.Key).Column("PAGE_KEY");
            this.Map(x => x.Title).Column("PAGE_NAME");
            this.Map(x => x.HelpText).Column("PAGE_HLP_TXT");
            this.Map(x => x.Index).Column("SEQ_NUM");
        }
    }
}
