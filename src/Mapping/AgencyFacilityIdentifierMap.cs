/*
 * Maps facility identifiers. IdentifierMap adds the program code and the dates, and this class
 * adds the facility key, the identifier text and optional location codes.
 */
using FluentNHibernate.Mapping;
using Eltatra.Models;

namespace Eltatra.Mapping
{
    public class AgencyFacilityIdentifierMap : IdentifierMap<AgencyFacilityIdentifierModel>
    {
        public AgencyFacilityIdentifierMap()
        {
            Table("M_FAC_IDEN");
            Id(x => x.Id).Column("FAC_IDEN_ID");
            Map(x => x.FacilityId).Column("FAC_SITE_ID");
            Map(x => x.IdentifierText).Column("FAC_SITE_IDEN");
            // Any of the county, tribal and country codes may be absent, so all three columns are
            // declared nullable.
            Map(x => x.CountyStateFips).Column("E_ST_CNTY_FIPS_CD").Nullable();
            Map(x => x.Tribal).Column("E_TRIBAL_CD").Nullable();
            Map(x => x.StateCountryFips).Column("E_ST_CTRY_FIPS_CD").Nullable();
        }
    }
}
