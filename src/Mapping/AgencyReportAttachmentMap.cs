/*
 * Reads attachment metadata from M_RPT_ATTCH without the ATTCH_OBJ content column, which only the
 * detail map includes.
 */
using FluentNHibernate.Mapping;
using Eltatra.Models;

namespace Eltatra.Mapping;

public class AgencyReportAttachmentMap : ClassMap<AgencyReportAttachment>
{
    public AgencyReportAttachmentMap()
    {
        Table("M_RPT_ATTCH");
        Id(x => x.Id).Column("RPT_ATTCH_ID");

        Component(x => x.Attachment);
    }
}
