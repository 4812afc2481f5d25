/*
 * Maps release-point comments. CommentMap supplies the date, text and author columns, and this
 * class adds the table, the id and the release point key.
 */
using FluentNHibernate.Mapping;
using Eltatra.Models;

namespace Eltatra.Mapping
{
    public class AgencyReleasePointCommentMap : CommentMap<AgencyReleasePointComment>
    {
        public AgencyReleasePointCommentMap()
        {
            Table("M_REL_PT_CMNT");

            Id(x => x.Id).Column("REL_PT_CMNT_ID");
            Map(x => x.ReleasePointId).Column("REL_PT_ID");
        }
    }
}
