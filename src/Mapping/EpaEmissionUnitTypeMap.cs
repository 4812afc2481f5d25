/*
 * Maps emission-unit type lookups from E_UNIT_TYPE by an assigned code, with group and note
 * columns alongside the description and the EpaCode component.
 */
using FluentNHibernate.Mapping;
using Eltatra.Models;

namespace Eltatra.Mapping
{
    public class EpaEmissionUnitTypeMap : ClassMap<EpaEmissionUnitType>
    {
        public EpaEmissionUnitTypeMap()
        {
            this.Table("E_UNIT_TYPE");
            this.Id(x => x.Code).Column("E_UNIT_TYPE_CD").GeneratedBy.Assigned();

            this.Map(x => x.Description).Column("UNIT_TYPE_DESC");
            this.Map(x => x.Group).Column("UNIT_GROUP");
            this.Map(x => x.Note).Column("EPA_NOTE");

            this.Component<EpaCode>(x => x.Epa);
        }
    }
}
