/*
 * Maps P_FAC_EMIS_RPT rows onto PublicReportModel, linking each row to an agency report by its
 * AGN_RPT_ID value and holding the ready and submitted flags.
 */
using FluentNHibernate.Mapping;
using Eltatra.Models;

namespace Eltatra.Mapping
{
    public class PublicReportModelMap : ClassMap<PublicReportModel>
    {
        public PublicReportModelMap()
        {
            Table("P_FAC_EMIS_RPT");
            this.Id(x => x.Id).Column("FAC_EMIS_RPT_ID");
            this.Map(x => x.ReportId).Column("AGN_RPT_ID");
            this.Map(x => x.ReportSubmissionDate).Column("RPT_SUBM_DATE");
            // ReadyIndicator is the writable mapping of RPT_RDY_SUBM_IND, and IsReady is never
            // written, so changes to readiness must go through ReadyIndicator.
            this.Map(x => x.ReadyIndicator).Column("RPT_RDY_SUBM_IND");
            this.Map(x => x.SubmittedIndicator).Column("RPT_SUBM_IND");
            // Read-only view of the ready indicator, so queries can filter on IsReady.
            this.Map(x => x.IsReady).Formula("(RPT_RDY_SUBM_IND = 1)").Access.ReadOnly();
        }
    }
}
