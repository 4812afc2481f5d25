/*
 * Maps page field metadata to A_PAGE_FLD. Each row is keyed per page by A_PAGE_ID and FLD_KEY and
 * carries display text, help, public and agency styles, and a sequence number.
 */
using FluentNHibernate.Mapping;

using Eltatra.Models;

namespace Eltatra.Mapping
{
    public class PageFieldMap : ClassMap<PageFieldModel>
    {
        public PageFieldMap()
        {
            Table("A_PAGE_FLD");

            Id(x => x.Id).Column("A_PAGE_FLD_ID");

            Map(x => x.PageId).Column("A_PAGE_ID");
            Map(x => x.Key).Column("FLD_KEY");
            // These column names match CustomFieldMap's, but the property names differ: Title
            // reads FLD_NAME, and AgencyStyle reads M_FLD_STYLE.
            Map(x => x.Title).Column("FLD_NAME");
            Map(x => x.Description).Column("FLD_DESC");
            Map(x => x.HelpText).Column("FLD_HLP_TXT");
            Map(x => x.PublicStyle).Column("P_FLD_STYLE");
            Map(x => x.AgencyStyle).Column("M_FLD_STYLE");
            Map(x => x.Index).Column("SEQ_NUM");
        }
    }
}
