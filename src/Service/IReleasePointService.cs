/*
 * Declares release point operations: add, update and delete with custom fields, and single and
 * list lookups by report, facility, unit process or emission unit. It also provides paged variants
 * with matching counts and settable data-access properties.
 */
using System.Collections.Generic;
using Eltatra.Data;
using Eltatra.Models;
using Eltatra.ViewModels;

namespace Eltatra.Service {
	public interface IReleasePointService : IBaseService {
		void AddReleasePoint(ReleasePoint releasePoint, List<CustomFieldView> customFields);
		void DeleteReleasePoint(int id, List<CustomFieldView> customFields);
		/// <summary>
		/// reportId comes before id, and both are int, so swapping them still compiles.
		/// </summary>
		ReleasePoint GetReleasePoint(int reportId, int id);
		List<ReleasePoint> GetReleasePoints(int reportId);
		List<ReleasePoint> GetReleasePoints(int reportId, int pageNum, int pageSize);
		List<ReleasePoint> GetMasterReleasePoints(int facilityId);
		List<ReleasePoint> GetReleasePointsByFacility(int facilityId, int pageNum, int pageSize);
		int CountReleasePointsByFacility(int facilityId);
		int CountReleasePointsByReport(int reportId);
		List<ReleasePoint> GetOperationalMasterReleasePoints(int facilityId);
		List<ReleasePoint> GetReleasePointsByUnitProcess(int unitProcessId);
		List<ReleasePoint> GetReleasePointsByEmissionUnit(int emissionUnitId);
		void Init();

		IReleasePointData ReleasePointData { get; set; }
		IUnitProcessData UnitProcessData { get; set; }

		IEmissionUnitData EmissionUnitData { get; set; }

		IReleasePointIdentifierData ReleasePointIdentifierData { get; set; }

		ICommentData CommentData { get; set; }
		/// <summary>
		/// Unlike Add and Delete, Update hands a bool back to the caller.
		/// </summary>
		bool UpdateReleasePoint(ReleasePoint releasePoint, List<CustomFieldView> customFields);
	}
}
