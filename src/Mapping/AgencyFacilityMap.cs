/*
 * Maps the facility record. It takes the last-updated columns from BaseAuthoredModelMap, embeds a
 * location component, and loads two child collections keyed by FAC_SITE_ID together with each
 * facility.
 */
using FluentNHibernate.Mapping;
using Eltatra.Models;

namespace Eltatra.Mapping
{
	public class AgencyFacilityMap : BaseAuthoredModelMap<AgencyFacilityModel>
	{
		public AgencyFacilityMap()
		{
			Table("M_FAC_SITE");
			Id(x => x.Id).Column("FAC_SITE_ID");
			Map(x => x.FacilityIdentifier).Column("FAC_SITE_IDEN");
			Map(x => x.PrimarySic).Column("PRIMARY_SIC_CD").Nullable();
			Map(x => x.IsMaster).Column("FAC_SITE_MSTR_IND");
			Map(x => x.ReportId).Column("AGN_RPT_ID").Nullable();
			Map(x => x.Comment).Column("FAC_SITE_CMNT").Nullable();
			Map(x => x.FacName).Column("FAC_SITE_NAME");
			Map(x => x.Org).Column("PARENT_ORG_NAME").Nullable();
			Map(x => x.Description).Column("FAC_SITE_DESC").Nullable();
			Map(x => x.FacilityStatus).Column("E_FAC_SITE_STAT_CD");
			Map(x => x.FacilityStatusAsOfDate).Column("FAC_SITE_STAT_CD_DATE").Nullable();
			Map(x => x.FacilityCategory).Column("E_FAC_CATG_CD").Nullable();
			// Location's columns come from the component mapping of its type and are stored in the
			// facility row.
			Component(x => x.Location);
		    // Inverse gives ownership of FAC_SITE_ID to the identifier side, so a link is saved by
		    // setting FacilityId on the identifier and saving that identifier. Cascade.None means
		    // saving a facility never writes its identifiers.
		    HasMany<AgencyFacilityIdentifierModel>(x => x.Identifiers).KeyColumn("FAC_SITE_ID").ForeignKeyConstraintName("FAC_SITE_ID")
								   .Inverse().Not.LazyLoad().Cascade.None();
		    // Like Identifiers, reports are loaded with every facility and are neither written nor
		    // cascaded from this side.
		    HasMany(x => x.AgencyReports).KeyColumn("FAC_SITE_ID").ForeignKeyConstraintName("FAC_SITE_ID")
								   .Inverse().Not.LazyLoad().Cascade.None();
		}
    }
}
