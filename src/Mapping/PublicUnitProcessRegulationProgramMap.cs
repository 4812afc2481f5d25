/*
 * Binds the generic regulation program mapping to P_UNIT_PROC_REG_PGM. It adds the key column and
 * the UNIT_PROC_ID link that the base map does not set.
 */
using FluentNHibernate.Mapping;

using Eltatra.Models;

namespace Eltatra.Mapping
{
	public class PublicUnitProcessRegulationProgramMap : RegulationProgramMap<PublicUnitProcessRegulationProgram>
	{
		public PublicUnitProcessRegulationProgramMap()
		{
			Table("P_UNIT_PROC_REG_PGM");

			Id(x => x.Id).Column("UNIT_PROC_REG_PGM_ID");
			Map(x => x.UnitProcessId).Column("UNIT_PROC_ID");
		}
    }
}
