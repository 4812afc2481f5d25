/*
 * Completes the generic identifier mapping for unit processes with the table, the key, the owning
 * unit process's id and the identifier text.
 */
using FluentNHibernate.Mapping;
using Eltatra.Models;

namespace Eltatra.Mapping;

public class AgencyUnitProcessIdentifierMap : IdentifierMap<AgencyUnitProcessIdentifier>
{
    public AgencyUnitProcessIdentifierMap()
    {
        Table("M_UNIT_PROC_IDEN");

        Id(x => x.Id).Column("UNIT_PROC_IDEN_ID");
        this.Map(x => x.UnitProcessId).Column("UNIT_PROC_ID");
        this.Map(x => x.IdentifierText).Column("UNIT_PROC_IDEN");
    }
}
