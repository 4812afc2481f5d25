/*
 * Binds the generic control approach mapping to P_EMIS_UNIT_CTRL_APCH. It adds the key column and
 * the EMIS_UNIT_ID of the owning emission unit.
 */
namespace Eltatra.Mapping
{
	using Eltatra.Models;

	public class PublicEmissionUnitControlApproachMap : ControlApproachMap<PublicEmissionUnitControlApproach>
	{
		public PublicEmissionUnitControlApproachMap()
		{
			Table("P_EMIS_UNIT_CTRL_APCH");		

			Id(x => x.Id).Column("EMIS_UNIT_CTRL_APCH_ID");
			Map(x => x.EmissionUnitId).Column("EMIS_UNIT_ID");
		}
	}
}
