/*
 * Points the generic emission unit regulation program mapping at P_EMIS_UNIT_REG_PGM and changes
 * nothing else.
 */
namespace Eltatra.Mapping
{
	using Eltatra.Models;

	public class PublicEmissionUnitRegulationProgramMap : EmissionUnitRegulationProgramMap<PublicEmissionUnitRegulationProgram>
	{
		public PublicEmissionUnitRegulationProgramMap()
		{
			Table("P_EMIS_UNIT_REG_PGM");
		}
	}
}
