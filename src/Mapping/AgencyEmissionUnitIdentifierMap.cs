/*
 * Maps emission-unit identifiers. IdentifierMap adds the program system code and the dates, and
 * this class adds the table, id, identifier text and unit key.
 */
using FluentNHibernate.Mapping;
using Eltatra.Models;

namespace Eltatra.Mapping
{
    public class AgencyEmissionUnitIdentifierMap : IdentifierMap<AgencyEmissionUnitIdentifier>
    {
        public AgencyEmissionUnitIdentifierMap()
        {
            Table("M_EMIS_UNIT_IDEN");
            Id(x => x.Id).Column("EMIS_UNIT_IDEN_ID");
            Map(x => x.IdentifierText).Column("EMIS_UNIT_IDEN");
            Map(x => x.EmissionUnitId).Column("EMIS_UNIT_ID");
        }
    }
}
