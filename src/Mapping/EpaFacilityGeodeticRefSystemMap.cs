/*
 * Maps horizontal reference datum lookups from E_HORZ_REF_DATUM by an assigned code; LocationMap
 * holds these codes in E_HORZ_REF_DATUM_CD.
 */
using FluentNHibernate.Mapping;
using Eltatra.Models;

namespace Eltatra.Mapping
{
    public class EpaFacilityGeodeticRefSystemMap : ClassMap<EpaFacilityGeodeticRefSystem>
    {
        public EpaFacilityGeodeticRefSystemMap()
        {
            this.Table("E_HORZ_REF_DATUM");
            this.Id(x => x.Code).Column("E_HORZ_REF_DATUM_CD").GeneratedBy.Assigned();

            this.Map(x => x.Description).Column("HORZ_REF_DATUM_DESC");

            this.Component<EpaCode>(x => x.Epa);
        }
    }
}
