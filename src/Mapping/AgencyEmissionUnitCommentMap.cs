/*
 * Maps emission-unit comments. CommentMap supplies the date, text and author columns, and this
 * class adds the table, the id and the owning unit key.
 */
using FluentNHibernate.Mapping;
using Eltatra.Models;

namespace Eltatra.Mapping
{
    public class AgencyEmissionUnitCommentMap : CommentMap<AgencyEmissionUnitComment>
    {
        public AgencyEmissionUnitCommentMap()
        {
            Table("M_EMIS_UNIT_CMNT");
            Id(x => x.Id).Column("EMIS_UNIT_CMNT_ID");
            Map(x => x.EmissionUnitId).Column("EMIS_UNIT_ID");
        }
    }
}
