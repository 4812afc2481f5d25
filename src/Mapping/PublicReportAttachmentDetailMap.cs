/*
 * Maps report attachments to P_RPT_ATTCH. The attachment's descriptive columns come from a
 * component, and the file bytes are stored in ATTCH_OBJ.
 */
using FluentNHibernate.Mapping;

using Eltatra.Models;

namespace Eltatra.Mapping
{
    public class PublicReportAttachmentDetailMap : ClassMap<PublicReportAttachmentDetail>
    {
        public PublicReportAttachmentDetailMap()
        {
            Table("P_RPT_ATTCH");

            Id(x => x.Id).Column("RPT_ATTCH_ID");
            Component(x => x.Attachment);
            // CustomSqlType sets the column type used for schema generation. Length(int.MaxValue)
            // lets content longer than NHibernate's default binary length be written.
            Map(x => x.Content).Column("ATTCH_OBJ").CustomSqlType("VARBINARY(MAX)").Length(int.MaxValue);
        }
    }
}
