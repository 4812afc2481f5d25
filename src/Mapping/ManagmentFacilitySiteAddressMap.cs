/*
 * Maps M_FAC_SITE_ADDR rows onto ManagmentFacilitySiteAddressModel, using the same column names as
 * the P_FAC_SITE_ADDR map; only the table and the model type differ.
 */
using System.Linq;
using FluentNHibernate.Mapping;
using Eltatra.Models;

namespace Eltatra.Mapping
{
    public class ManagmentFacilitySiteAddressMap : ClassMap<ManagmentFacilitySiteAddressModel>
    {
        public ManagmentFacilitySiteAddressMap()
        {
            Table("M_FAC_SITE_ADDR");
            this.Id(x => x.Id).Column("FAC_SITE_ADDR_ID");
            // FacilityId is stored as a plain FAC_SITE_ID value, so no facility is loaded along
            // with the address.
            this.Map(x => x.FacilityId).Column("FAC_SITE_ID");
            this.Map(x => x.StreetLine1).Column("LOC_ADDR_TXT");
            this.Map(x => x.StreetLine2).Column("LOC_SUPP_ADDR_TXT");
            this.Map(x => x.City).Column("LOCALITY_NAME");
            this.Map(x => x.State).Column("LOC_ADDR_ST_CD");
            this.Map(x => x.Zip).Column("LOC_ADDR_POST_CD");
        }
    }
}
