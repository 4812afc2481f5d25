/*
 * Maps P_FAC_MAIL_ADDR rows onto PublicFacilityMailAddressModel, holding a facility's mailing
 * address as two street lines, a city, a state code and a postal code.
 */
using System.Linq;
using FluentNHibernate.Mapping;
using Eltatra.Models;

namespace Eltatra.Mapping
{
    public class FacilityMailAddressMap : ClassMap<PublicFacilityMailAddressModel>
    {
        public FacilityMailAddressMap()
        {
            Table("P_FAC_MAIL_ADDR");
            this.Id(x => x.Id).Column("FAC_MAIL_ADDR_ID");
            // Ties the address to a facility only through the FAC_SITE_ID value; no association is
            // mapped.
            this.Map(x => x.FacilityId).Column("FAC_SITE_ID");
            this.Map(x => x.StreetLine1).Column("MAIL_ADDR_TXT");
            this.Map(x => x.StreetLine2).Column("MAIL_SUPP_ADDR_TXT");
            this.Map(x => x.City).Column("CITY_NAME");
            this.Map(x => x.State).Column("MAIL_ADDR_ST_CD");
            this.Map(x => x.Zip).Column("MAIL_ADDR_POST_CD");
        }
    }
}
