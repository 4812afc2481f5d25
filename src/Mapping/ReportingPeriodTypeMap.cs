/*
 * Maps reporting period type lookup rows from E_RPT_PRD_TYPE, keyed by code, with name,
 * description, an EPA code and the last inventory year.
 */
using FluentNHibernate.Mapping;
using Eltatra.Models;

namespace Eltatra.Mapping
{
    public class ReportingPeriodTypeMap : ClassMap<ReportingPeriodType>
    {
        public ReportingPeriodTypeMap()
        {
            Table("E_RPT_PRD_TYPE");
            // These codes fill the column that AgencyProcessEmissionMap stores as TypeCode.
            Id(x => x.Code).Column("E_RPT_PRD_TYPE_CD");
            Map(x => x.Name).Column("RPT_PRD_TYPE_NAME");
            Map(x => x.Description).Column("RPT_PRD_TYPE_DESC");
            Map(x => x.EpaCode).Column("EPA_CD");
            Map(x => x.LastInventoryYear).Column("LAST_INV_YEAR");
        }
    }
}
