/*
 * Reads report ids and years from AGN_RPT_ID and RPT_YEAR into SimpleNumericItem, and ReadOnly
 * stops NHibernate from writing changes back.
 */
using Eltatra.Models;
using FluentNHibernate.Mapping;

namespace Eltatra.Mapping
{
    public class FacilityReportMap : ClassMap<SimpleNumericItem> 
    {
        public FacilityReportMap()
        {
            ReadOnly();
            Id(x => x.Id).Column("AGN_RPT_ID");
            Map(x => x.Number).Column("RPT_YEAR");
        }
    }
}
