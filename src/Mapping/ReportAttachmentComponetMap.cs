/*
 * Maps the attachment details shared between tables: the report id, name, description and content
 * type. They land in the table of whichever class embeds this component, such as P_RPT_ATTCH.
 */
using FluentNHibernate.Mapping;

using Eltatra.Models;

namespace Eltatra.Mapping
{
    public class ReportAttachmentComponetMap : ComponentMap<ReportAttachmentComponent>
    {
        public ReportAttachmentComponetMap()
        {
            Map(x => x.ReportId).Column("RPT_ID");
            Map(x => x.Name).Column("ATTCH_NAME");
            Map(x => x.Description).Column("ATTCH_DESC");
            Map(x => x.MimeType).Column("ATTCH_CONT_TYPE");
        }
    }
}
