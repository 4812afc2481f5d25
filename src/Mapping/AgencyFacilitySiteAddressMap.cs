/*
 * Maps a facility's site address to the same LOC_ columns that AddressMap<T> uses, but derives
 * from ClassMap directly.
 */
using FluentNHibernate.Mapping;
using Eltatra.Models;

namespace Eltatra.Mapping
{
    /// <summary>
    /// One site address per facility, linked through FacilityId.
    /// </summary>
    public class AgencyFacilitySiteAddressMap : ClassMap<AgencyFacilitySiteAddress>
    {
        public AgencyFacilitySiteAddressMap()
        {
            // Because nothing is shared, renaming a column means changing both this map and
            // AddressMap<T>.
            Table("M_FAC_SITE_ADDR");
            Id(x => x.Id).Column("FAC_SITE_ADDR_ID");
            Map(x => x.FacilityId).Column("FAC_SITE_ID");
            Map(x => x.StreetLine1).Column("LOC_ADDR_TXT");
            Map(x => x.StreetLine2).Column("LOC_SUPP_ADDR_TXT");
            Map(x => x.City).Column("LOCALITY_NAME");
            Map(x => x.State).Column("LOC_ADDR_ST_CD");
            Map(x => x.Zip).Column("LOC_ADDR_POST_CD");
        }
    }
}
