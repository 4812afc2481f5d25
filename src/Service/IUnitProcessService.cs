/*
 * Declares unit process operations: listing emission units and unit processes by report, facility
 * or emission unit, with paged variants and counts. It also covers release point choices for a
 * report year, deletion with custom fields and update from a detail view. Data-access objects and
 * a peer process emission service are exposed as settable properties.
 */
using System.Collections.Generic;
using Eltatra.Data;
using Eltatra.Models;
using Eltatra.ViewModels;
using Spring.Validation;

namespace Eltatra.Service {
	public interface IUnitProcessService {
		IControlApproachData ControlApproachData { get; set; }
		IControlDeviceData ControlDeviceData { get; set; }
		IEmissionUnitData EmissionUnitData { get; set; }
		IEntityControlDeviceData EntityControlDeviceData { get; set; }
		IRegulationProgramData RegulationProgramData { get; set; }
		IReleasePointData ReleasePointData { get; set; }
		IUnitProcessData UnitProcessData { get; set; }
		IUnitProcessReleasePointData UnitProcessReleasePointData { get; set; }
		IUnitProcessIdentifierData UnitProcessIdentifierData { get; set; }
		ICommentData CommentData { get; set; }
		/// <summary>
		/// The process emission service contract also exposes an IUnitProcessService property, so
		/// the two services refer to each other.
		/// </summary>
		IProcessEmissionService ProcessEmissionService { get; set; }
		void Init();
		List<SimpleEmissionUnit> GetEmissionUnitsByReport(int reportId);
		List<SimpleEmissionUnit> GetEmissionUnitsByFacility(int facilityId);
		void Delete(UnitProcess detail, List<CustomFieldView> customFields);
		UnitProcess GetUnitProcess(int unitProcessId);
		List<UnitProcess> GetUnitProcessListByReport(int reportId);
		List<UnitProcess> GetUnitProcessListByFacility(int facilityId);
		List<UnitProcess> GetUnitProcessListByEmissionUnit(int emissionUnitId);
		List<ReleasePoint> GetUnitProcessReleasePointSelection(int reportId, int reportYear);
		List<UnitProcessListItem> GetUnitProcessListItemsByReport(int reportId);
		List<UnitProcessListItem> GetUnitProcessListItemsByReport(int reportId, int pageNum, int pageSize);
		List<UnitProcessListItem> GetUnitProcessListItemsByFacility(int facilityId);
		List<UnitProcessListItem> GetUnitProcessListItemsByFacility(int facilityId, int pageNum, int pageSize);
		List<UnitProcessListItem> GetUnitProcessListItemsByEmissionUnit(int emissionUnitId);
		int CountUnitProcessesByFacility(int facilityId);
		int CountUnitProcessesByReport(int reportId);
		/// <summary>
		/// Update takes only a UnitProcessDetailView, whereas Delete passes custom fields
		/// separately.
		/// </summary>
		void Update(UnitProcessDetailView dv);
	}
}
