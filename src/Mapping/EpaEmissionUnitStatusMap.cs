/*
 * Maps emission-unit status lookups from E_UNIT_STAT by an assigned code, pairing each description
 * with the EpaCode component columns.
 */
using FluentNHibernate.Mapping;
using Eltatra.Models;

namespace Eltatra.Mapping
{
    public class EpaEmissionUnitStatusMap : ClassMap<EpaEmissionUnitStatus>
    {
        public EpaEmissionUnitStatusMap()
        {
            this.Table("E_UNIT_STAT");
            this.Id(x => x.Code).Column("E_UNIT_STAT_CD").GeneratedBy.Assigned();
            
            this.Map(x => x.Description).Column("UNIT_STAT_DESC");
            
            this.Component<EpaCode>(x => x.Epa);
        }
    }
}
