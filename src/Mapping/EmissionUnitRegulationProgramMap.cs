/*
 * Abstract layer between RegulationProgramMap and the concrete maps. It adds the emission-unit
 * program id and the unit key, and a subclass still has to name the table.
 */
using System.Linq.Expressions;
using FluentNHibernate.Mapping;
using Eltatra.Models;

namespace Eltatra.Mapping
{
    public abstract class EmissionUnitRegulationProgramMap<T> : RegulationProgramMap<T> where T : EmissionUnitRegulationProgram
    {
        public EmissionUnitRegulationProgramMap()
        {
            Id(x => x.Id).Column("EMIS_UNIT_REG_PGM_ID");
            Map(x => x.EmissionUnitId).Column("EMIS_UNIT_ID");
        }
    }
}
