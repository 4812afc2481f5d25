/*
 * Maps control-device comments. CommentMap supplies the date, text and author columns, and this
 * class adds the table, the id and the owning device key.
 */
using FluentNHibernate.Mapping;
using Eltatra.Models;

namespace Eltatra.Mapping
{
    public class AgencyControlDeviceCommentMap : CommentMap<AgencyControlDeviceComment>
    {
        public AgencyControlDeviceCommentMap()
        {
            Table("M_CTRL_DEVC_CMNT");
            Id(x => x.Id).Column("CTRL_DEVC_CMNT_ID");
            Map(x => x.ControlDeviceId).Column("CTRL_DEVC_ID");
        }
    }
}
