using System;
using System.Collections.Generic;
using System.Linq;
using NHibernate;
using NHibernate.Linq;
using Eltatra.Models;

namespace Eltatra.Data
{
	/// <summary>
	/// Release point lookups answered from the public release point mapping, returned as the base
	/// ReleasePoint type.
	/// </summary>
	public class PublicReleasePointData : ReleasePointData<PublicReleasePoint>, IReleasePointData
	{
		#region IReleasePointData Members

		public List<ReleasePoint> GetReleasePointsByFacility(int facilityId)
		{
			using (var session = GetSession())
			{
				return session.Query<PublicReleasePoint>()
								.Where(d => d.FacilityId == facilityId)
								.Distinct()
								.ToList<ReleasePoint>();
			}
		}

		public ReleasePoint GetReleasePoint(int id)
		{
			// This session is disposed here, like the other lookups. SingleOrDefault throws
			// if more than one row has the id.
			using (var session = GetSession())
			{
				return session.Query<PublicReleasePoint>()
								.SingleOrDefault(r => r.Id == id);
			}
		}

		public List<ReleasePoint> GetReleasePointsByUnitProcess(int unitProcessId)
		{
			using (var session = GetSession())
			{
				// The link table is joined to release points, so a release point linked twice to
				// the unit process is removed by Distinct.
				return session.Query<PublicUnitProcessReleasePoint>()
								.Join(session.Query<PublicReleasePoint>(),
								uprp => uprp.ReleasePointId,
								rp => rp.Id,
								(uprp, rp) => new { uprp, rp })
								.Where(p => p.uprp.UnitProcessId == unitProcessId)
								.Select(p => p.rp)
								.Distinct().ToList<ReleasePoint>();
			}
		}

		/// <summary>
		/// True when no other release point in the same facility uses this identifier; excluding
		/// its own id lets an existing record keep its identifier on save.
		/// </summary>
		public bool IsIdentifierUnique(ReleasePoint releasePoint)
		{
			using (var session = GetSession())
			{
				return session.Query<PublicReleasePoint>()
									.Where(rp => rp.Identifier == releasePoint.Identifier &&
										rp.Id != releasePoint.Id &&
										rp.FacilityId == releasePoint.FacilityId).Count() == 0;
			}
		}


		/// <summary>
		/// Release points of the facility that belongs to the report.
		/// </summary>
		public List<ReleasePoint> GetReleasePointsByReport(int reportId)
		{
			using (var session = GetSession())
			{
				return (from rp in session.Query<PublicReleasePoint>()
						join f in session.Query<PublicFacilityModel>() on rp.FacilityId equals f.Id
						join r in session.Query<PublicReportModel>() on f.ReportId equals r.Id
						where r.ReportId == reportId
						select rp).ToList<ReleasePoint>();
			}
		}

		/// <summary>
		/// Release points linked to the unit processes of the emission unit, each once.
		/// </summary>
		public List<ReleasePoint> GetReleasePointsByEmissionUnit(int emissionUnitId)
		{
			using (var session = GetSession())
			{
				return (from up in session.Query<PublicUnitProcess>()
						where up.EmissionUnitId == emissionUnitId
						join uprp in session.Query<PublicUnitProcessReleasePoint>() on up.Id equals uprp.UnitProcessId
						join rp in session.Query<PublicReleasePoint>() on uprp.ReleasePointId equals rp.Id
						select rp).Distinct().ToList<ReleasePoint>();
			}
		}

		/// <summary>
		/// True when no unit process is linked to the release point.
		/// </summary>
		public bool CanDelete(int id)
		{
			using (var session = GetSession())
			{
				return !session.Query<PublicUnitProcessReleasePoint>().Any(d => d.ReleasePointId == id);
			}
		}

		#endregion
	}
}
