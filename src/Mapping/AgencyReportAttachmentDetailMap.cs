/*
 * Maps a report attachment plus its binary content, reading the same table as the lighter
 * attachment map.
 */
using FluentNHibernate.Mapping;
using Eltatra.Models;

namespace Eltatra.Mapping;

public class AgencyReportAttachmentDetailMap : ClassMap<AgencyReportAttachmentDetail>
{
    public AgencyReportAttachmentDetailMap()
    {
        Table("M_RPT_ATTCH");
        Id(x => x.Id).Column("RPT_ATTCH_ID");

        Component(x => x.Attachment);
        // Declared as an unbounded binary column rather than one with the default size.
        Map(x => x.Content)
            .Column("ATTCH_OBJ")
            .CustomSqlType("VARBINARY(MAX)")
            .Length(int.MaxValue);
    }
}
