/*
 * Only names the table. The id, the emission unit key and the program columns all come from the
 * two generic base maps this class derives from.
 */
using FluentNHibernate.Mapping;
using Eltatra.Models;

namespace Eltatra.Mapping
{
    public class AgencyEmissionUnitRegulationProgramMap : EmissionUnitRegulationProgramMap<AgencyEmissionUnitRegulationProgram>
    {
        public AgencyEmissionUnitRegulationProgramMap()
        {
            Table("M_EMIS_UNIT_REG_PGM");
        }
    }
}
