/*
 * Maps geographic reference point lookups from E_GEO_REF_PT by an assigned code; LocationMap
 * stores these codes in its E_GEO_REF_PT_CD column.
 */
using FluentNHibernate.Mapping;
using Eltatra.Models;

namespace Eltatra.Mapping
{
    public class EpaFacilityGeoReferencePointMap : ClassMap<EpaFacilityGeoReferencePoint>
    {
        public EpaFacilityGeoReferencePointMap()
        {
            this.Table("E_GEO_REF_PT");
            this.Id(x => x.Code).Column("E_GEO_REF_PT_CD").GeneratedBy.Assigned();
            
            this.Map(x => x.Description).Column("GEO_REF_PT_DESC");

            this.Component<EpaCode>(x => x.Epa);
        }
    }
}
