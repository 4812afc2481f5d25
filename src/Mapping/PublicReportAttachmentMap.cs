/*
 * Maps P_RPT_ATTCH rows onto PublicReportAttachment, storing the Attachment component's fields as
 * columns of that same table.
 */
using FluentNHibernate.Mapping;
using Eltatra.Models;

namespace Eltatra.Mapping
{
    public class PublicReportAttachmentMap : ClassMap<PublicReportAttachment>
    {
        public PublicReportAttachmentMap()
        {
            Table("P_RPT_ATTCH");
            this.Id(x => x.Id).Column("RPT_ATTCH_ID");
            this.Component(x => x.Attachment);
        }

    }
}
