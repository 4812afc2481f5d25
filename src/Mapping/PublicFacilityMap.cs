/*
 * Maps P_FAC_SITE rows onto PublicFacilityModel. The BaseAuthoredModelMap constructor runs first,
 * and this constructor then adds the site's own columns and its Location component.
 */
using FluentNHibernate.Mapping;
using Eltatra.Models;


namespace Eltatra.Mapping
{
    public class PublicFacilityMap : BaseAuthoredModelMap<PublicFacilityModel>
    {
        public PublicFacilityMap()
        {
            Table("P_FAC_SITE");
            Id(x => x.Id).Column("FAC_SITE_ID");
            // ReportId holds the FAC_EMIS_RPT_ID key of a P_FAC_EMIS_RPT row, so each facility row
            // points to one report as a plain value.
            Map(x => x.ReportId).Column("FAC_EMIS_RPT_ID");
            Map(x => x.Comment).Column("FAC_SITE_CMNT");
            Map(x => x.FacName).Column("FAC_SITE_NAME");
            Map(x => x.FacilityIdentifier).Column("FAC_SITE_IDEN");
            Map(x => x.Org).Column("PARENT_ORG_NAME");
            Map(x => x.Description).Column("FAC_SITE_DESC");
            Map(x => x.FacilityStatus).Column("E_FAC_SITE_STAT_CD");
            Map(x => x.FacilityStatusAsOfDate).Column("FAC_SITE_STAT_CD_DATE");
            Map(x => x.FacilityCategory).Column("E_FAC_CATG_CD");
            Component(x => x.Location);
        }
    }
}
