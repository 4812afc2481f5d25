/*
 * Maps facility comments. CommentMap supplies the date, text and author columns, and this class
 * adds the table, the id and the facility key.
 */
using FluentNHibernate.Mapping;
using Eltatra.Models;

namespace Eltatra.Mapping
{
    public class AgencyFacilityCommentMap : CommentMap<AgencyFacilityCommentModel>
    {
        public AgencyFacilityCommentMap()
        {
            Table("M_FAC_SITE_CMNT");
            Id(x => x.Id).Column("FAC_SITE_CMNT_ID");
            Map(x => x.FacilityId).Column("FAC_SITE_ID");
        }
    }
}
