/*
 * Maps a read-only facility summary keyed by FAC_SITE_ID. No table is named, so the table name
 * follows the default naming or conventions.
 */
using FluentNHibernate.Mapping;
using Eltatra.Models;

namespace Eltatra.Mapping
{
    public class SimpleFacilityMap : ClassMap<SimpleFacilityModel>
    {
        public SimpleFacilityMap()
        {
            this.ReadOnly();
            this.Id(x => x.Id).Column("FAC_SITE_ID");
            this.Map(x => x.FacName).Column("FAC_SITE_NAME");
            this.Map(x => x.FacilityIdentifier).Column("FAC_SITE_IDEN");
        }
    }
}
