using System.Linq.Expressions;
using FluentNHibernate.Mapping;
using Eltatra.Models;

namespace Eltatra.Mapping
{
    /// <summary>
    /// One mail address per facility: the id is the facility key itself.
    /// </summary>
    public class AgencyFacilityMailAddressMap : ClassMap<AgencyFacilityMailAddress>
    {
        public AgencyFacilityMailAddressMap()
        {
            Table("M_FAC_MAIL_ADDR");
            Id(x => x.Id).Column("FAC_SITE_ID");
            // FAC_SITE_ID is mapped as both Id and FacilityId; both must stay equal.
            Map(x => x.FacilityId).Column("FAC_SITE_ID");
            Map(x => x.StreetLine1).Column("MAIL_ADDR_TXT");
            Map(x => x.StreetLine2).Column("MAIL_SUPP_ADDR_TXT");
            Map(x => x.City).Column("CITY_NAME");
            Map(x => x.State).Column("MAIL_ADDR_ST_CD");
            Map(x => x.Zip).Column("MAIL_ADDR_POST_CD");
        }
    }
}
