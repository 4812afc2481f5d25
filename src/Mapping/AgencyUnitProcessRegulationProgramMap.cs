using FluentNHibernate.Mapping;
using Eltatra.Models;

namespace Eltatra.Mapping;

/// <summary>
/// Regulation programs attached to a unit process, keyed back by UNIT_PROC_ID.
/// </summary>
public class AgencyUnitProcessRegulationProgramMap : RegulationProgramMap<AgencyUnitProcessRegulationProgram>
{
    public AgencyUnitProcessRegulationProgramMap()
    {
        Table("M_UNIT_PROC_REG_PGM");

        Id(x => x.Id).Column("UNIT_PROC_REG_PGM_ID");
        this.Map(x => x.UnitProcessId).Column("UNIT_PROC_ID");
    }
}
