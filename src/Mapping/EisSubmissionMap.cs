/*
 * Maps EIS submission records in A_EIS_SUBM, holding the submission metadata, the node endpoint
 * and transaction id columns, and the generated payload.
 */
using FluentNHibernate.Mapping;
using Eltatra.Models;

namespace Eltatra.Mapping;

public class EisSubmissionMap : ClassMap<EisSubmission>
{
    public EisSubmissionMap()
    {
        Table("A_EIS_SUBM");

        Id(x => x.Id).Column("EIS_SUBM_ID");

        this.Map(x => x.Type).Column("SUBM_TYPE");
        this.Map(x => x.Status).Column("SUBM_STATUS");
        this.Map(x => x.Date).Column("SUBM_DATE");
        this.Map(x => x.AuthorName).Column("AUTHOR_NAME");
        this.Map(x => x.OrganizationName).Column("ORG_NAME");
        this.Map(x => x.DataCategory).Column("DATA_CATG");
        this.Map(x => x.ReportPeriodTypeCode).Column("E_RPT_PRD_TYPE_CD");
        this.Map(x => x.ReportYear).Column("RPT_YEAR");
        this.Map(x => x.NodeEndpointUrl).Column("NODE_ENDPOINT_URL");
        this.Map(x => x.TransactionId).Column("TRANSACTION_IDEN");
        // GeneratedXmlZip is stored in GENERATED_XML with the default type and length NHibernate
        // chooses for the property's type, since no custom SQL type is set.
        this.Map(x => x.GeneratedXmlZip).Column("GENERATED_XML");
    }
}
