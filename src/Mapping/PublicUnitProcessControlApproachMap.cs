/*
 * Binds the generic control approach mapping to P_UNIT_PROC_CTRL_APCH, keyed per row and linked to
 * its unit process by UNIT_PROC_ID.
 */
namespace Eltatra.Mapping
{
	using Eltatra.Models;

	public class PublicUnitProcessControlApproachMap : ControlApproachMap<PublicUnitProcessControlApproach>
	{
		public PublicUnitProcessControlApproachMap()
		{
			Table("P_UNIT_PROC_CTRL_APCH");		

			Id(x => x.Id).Column("UNIT_PROC_CTRL_APCH_ID");
			Map(x => x.UnitProcessId).Column("UNIT_PROC_ID");
		}
	}
}
