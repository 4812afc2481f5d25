/*
 * Maps P_FAC_NAICS rows onto PublicFacilityNaicsModel: one NAICS code per row, tied to a facility
 * by FAC_SITE_ID, with the PRIMARY_CD_IND flag held as IsPrimaryIndicator.
 */
using FluentNHibernate.Mapping;
using Eltatra.Models;

namespace Eltatra.Mapping
{
    public class ReportFacilityNaicsMap : ClassMap<PublicFacilityNaicsModel>
    {
        public ReportFacilityNaicsMap()
        {
            Table("P_FAC_NAICS");
            Id(x => x.Id).Column("FAC_NAICS_ID");
            Map(x => x.Naics).Column("E_NAICS_CD");
            Map(x => x.FacilityId).Column("FAC_SITE_ID");
            Map(x => x.IsPrimaryIndicator).Column("PRIMARY_CD_IND");
        }
    }
}
