/*
 * Maps links between unit processes and release points in P_UNIT_PROC_REL_PT. Both sides are
 * stored as plain ids, and each link carries an average emission percentage.
 */
using FluentNHibernate.Mapping;

using Eltatra.Models;

namespace Eltatra.Mapping
{
	public class PublicUnitProcessReleasePointMap : ClassMap<PublicUnitProcessReleasePoint>
	{
		public PublicUnitProcessReleasePointMap()
		{
			Table("P_UNIT_PROC_REL_PT");

			Id(x => x.Id).Column("UNIT_PROC_REL_PT_ID");
			Map(x => x.UnitProcessId).Column("UNIT_PROC_ID");
			Map(x => x.ReleasePointId).Column("REL_PT_ID");
            // Each row holds its own percentage, and this map enforces no total across links.
            Map(x => x.AvgPctEmission).Column("AVG_PCT_EMIS");
        }
	}
}
