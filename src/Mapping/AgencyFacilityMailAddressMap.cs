/*
 * Maps a facility's mailing address onto columns prefixed with MAIL_, with the city stored in
 * CITY_NAME.
 */
using System.Linq.Expressions;
using FluentNHibernate.Mapping;
using Eltatra.Models;

namespace Eltatra.Mapping
{
    /// <summary>
    /// One mail address per facility, linked through FacilityId.
    /// </summary>
    public class AgencyFacilityMailAddressMap : ClassMap<AgencyFacilityMailAddress>
    {
        public AgencyFacilityMailAddressMap()
        {
            // These column names differ from the LOC_ columns that AddressMap<T> fixes. For that
            // reason this map derives from ClassMap directly and lists every column itself.
            Table("M_FAC_MAIL_ADDR");
            Id(x => x.Id).Column("FAC_MAIL_ADDR_ID");
            Map(x => x.FacilityId).Column("FAC_SITE_ID");
            Map(x => x.StreetLine1).Column("MAIL_ADDR_TXT");
            Map(x => x.StreetLine2).Column("MAIL_SUPP_ADDR_TXT");
            Map(x => x.City).Column("CITY_NAME");
            Map(x => x.State).Column("MAIL_ADDR_ST_CD");
            Map(x => x.Zip).Column("MAIL_ADDR_POST_CD");
        }
    }
}
