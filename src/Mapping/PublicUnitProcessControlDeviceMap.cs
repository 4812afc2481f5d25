/*
 * Binds the generic entity control device mapping to P_UNIT_PROC_CTRL_DEVC. Each row is linked to
 * its unit process control approach through UNIT_PROC_CTRL_APCH_ID.
 */
namespace Eltatra.Mapping
{
	using Eltatra.Models;

	public class PublicUnitProcessControlDeviceMap : EntityControlDeviceMap<PublicUnitProcessControlDevice>
	{
		public PublicUnitProcessControlDeviceMap()
		{
			Table("P_UNIT_PROC_CTRL_DEVC");		

			Id(x => x.Id).Column("UNIT_PROC_CTRL_DEVC_ID");
			Map(x => x.ControlApproachId).Column("UNIT_PROC_CTRL_APCH_ID");
		}
	}
}
