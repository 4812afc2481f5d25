/*
 * Maps NAICS lookups from E_NAICS by an assigned code, with a description and the EpaCode
 * component columns.
 */
using FluentNHibernate.Mapping;
using Eltatra.Models;

namespace Eltatra.Mapping
{
    public class EpaFacilityNaicsMap : ClassMap<EpaFacilityNaics>
    {
        public EpaFacilityNaicsMap()
        {
            this.Table("E_NAICS");
            this.Id(x => x.Code).Column("E_NAICS_CD").GeneratedBy.Assigned();
            
            this.Map(x => x.Description).Column("NAICS_DESC");

            this.Component<EpaCode>(x => x.Epa);
        }
    }
}
