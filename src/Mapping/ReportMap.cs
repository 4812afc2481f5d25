/*
 * Maps M_AGN_RPT rows onto AgencyReport, which holds a facility's report year, its period, its due
 * date, and the dates it was loaded, completed, received and submitted.
 */
using Eltatra.Models;
using FluentNHibernate.Mapping;

namespace Eltatra.Mapping
{
    public class ReportMap : ClassMap<AgencyReport>
    {
        public ReportMap()
        {
            Table("M_AGN_RPT");
            Id(x => x.Id).Column("AGN_RPT_ID");
            // Number holds RPT_YEAR, the same column that FacilityReportMap reads into
            // SimpleNumericItem.Number alongside AGN_RPT_ID.
            Map(x => x.Number).Column("RPT_YEAR");
            Map(x => x.StartDate).Column("RPT_PRD_START_DATE");
            Map(x => x.DueDate).Column("RPT_DUE_DATE");
            Map(x => x.FacilityId).Column("FAC_SITE_ID");
            Map(x => x.EndDate).Column("RPT_PRD_END_DATE");
            Map(x => x.IsPublished).Column("PUBLISHED_IND");
            Map(x => x.LoadDate).Column("RPT_LOAD_DATE");
            Map(x => x.CompleteDate).Column("RPT_COMPLETE_DATE");
            Map(x => x.ReceivedDate).Column("RPT_RCVD_DATE");
            Map(x => x.EisSubmissionDate).Column("RPT_EIS_SUBM_DATE");
        }
    }
}
