/*
 * Maps the street, city, state and zip properties of a facility address type to the LOC_
 * site-location columns, along with the owning facility key. It names no table and no id, so a
 * subclass has to add both.
 */
using System.Linq.Expressions;
using FluentNHibernate.Mapping;
using Eltatra.Models;

namespace Eltatra.Mapping
{
    public class AddressMap<T> : ClassMap<T> where T : FacilityAddressModel
    {
        public AddressMap()
        {
            Map(x => x.FacilityId).Column("FAC_SITE_ID");
            Map(x => x.StreetLine1).Column("LOC_ADDR_TXT");
            Map(x => x.StreetLine2).Column("LOC_SUPP_ADDR_TXT");
            Map(x => x.City).Column("LOCALITY_NAME");
            Map(x => x.State).Column("LOC_ADDR_ST_CD");
            Map(x => x.Zip).Column("LOC_ADDR_POST_CD");
        }
    }
}
