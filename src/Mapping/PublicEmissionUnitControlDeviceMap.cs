/*
 * Binds the generic entity control device mapping to P_EMIS_UNIT_CTRL_DEVC. Each row is linked to
 * its emission unit control approach through EMIS_UNIT_CTRL_APCH_ID.
 */
namespace Eltatra.Mapping
{
	using Eltatra.Models;

	public class PublicEmissionUnitControlDeviceMap : EntityControlDeviceMap<PublicEmissionUnitControlDevice>
	{
		public PublicEmissionUnitControlDeviceMap()
		{
			Table("P_EMIS_UNIT_CTRL_DEVC");		

			Id(x => x.Id).Column("EMIS_UNIT_CTRL_DEVC_ID");
			Map(x => x.ControlApproachId).Column("EMIS_UNIT_CTRL_APCH_ID");
		}
	}
}
