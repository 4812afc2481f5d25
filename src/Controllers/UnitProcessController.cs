/*
 * Serves the MVC pages and JSON lists for unit processes of one facility, optionally scoped to a
 * report. A reportId above zero switches lookups from the facility's master records to that
 * report's records. The Add and Edit GET actions build a detail view through
 * GetUnitProcessDetailView, then pass it to ManageLoad, which pads empty collections so the form
 * has rows to show. The POST actions go through Manage, which loads or creates the entity whose
 * type matches the user kind and binds the posted "Item" fields onto it. Manage then validates and
 * saves, redirecting to List on success or re-rendering the Manage view with rebuilt lookup lists.
 */
namespace Eltatra.Controllers
{
	using System.Collections.Generic;
	using System.Linq;
	using System.Web.Mvc;

	using Filter;
	using Models;
	using Models.ErrorHandling;
	using Service;
	using Utility;
	using ViewModels;
	using Eltatra.Validation.Attribute;

	[HandleError]
	public class UnitProcessController : BaseController
	{
		#region Properties
		/// <summary>
		/// The services are assigned from outside through these setters, and Init checks only
		/// UnitProcessService, so the others are not verified before use.
		/// </summary>
		public IUnitProcessService UnitProcessService { get; set; }
		public IReleasePointService ReleasePointService { get; set; }
		public IEmissionUnitService EmissionUnitService { get; set; }
		public IReportService ReportService { get; set; }
        public IControlDeviceService ControlDeviceService { get; set; }
		
		#endregion Properties

		#region Methods
		public override void Init()
		{
			// The base initialisation runs first, then a missing UnitProcessService fails at once
			// rather than on the first request.
			base.Init();

			ArgumentValidationUtility.ThrowOnNull(this.UnitProcessService, "UnitProcessService");
		}
		#endregion Methods

		#region Page Methods
		[Authorize]
		public ActionResult List(int facilityId, int reportId = 0, int page = 0)
		{
			SetSelectedFacility(facilityId);

			var view = new UnitProcessView();

			// The default reportId of zero means the page shows facility master records, and only
			// that branch sets ShowMasterRecords.
			if (reportId > 0)
			{
				view.Report = UserService.FacilityData.GetReport(facilityId, reportId);
				view.NumberOfRecords = UnitProcessService.CountUnitProcessesByReport(reportId);
			}
			else
			{
				view.NumberOfRecords = UnitProcessService.CountUnitProcessesByFacility(facilityId);
				view.ShowMasterRecords = true;
			}

			return View(view);
		}

		[Authorize]
		[AppFacilityRoleValidation(AppUserRoleType.FacilityEditor, AppUserRoleType.AgencyEditor, AppUserRoleType.AgencyViewer, AppUserRoleType.FacilityViewer)]
		[HttpGet]
		public JsonResult Get(int facilityId, int reportId = 0, int emissionUnitId = 0, int page = 0)
		{
			var listView = new ListView<UnitProcessListItem>();

			// The filters are applied in this order: emission unit, then report, then facility.
			// For example, emissionUnitId 5 with reportId 9 lists only the processes of unit 5.
			if (emissionUnitId > 0)
			{
				listView.List = UnitProcessService.GetUnitProcessListItemsByEmissionUnit(emissionUnitId);
			}
			else if (reportId > 0)
			{
				listView.List = UnitProcessService.GetUnitProcessListItemsByReport(reportId);
			}
			else
			{
				listView.List = UnitProcessService.GetUnitProcessListItemsByFacility(facilityId);
			}

			// The list is sorted by Identifier whichever branch supplied it.
			listView.List = listView.List.OrderBy(x => x.Identifier).ToList();

			// AllowGet is required because MVC otherwise refuses to return JSON to a GET request.
			return this.Json(listView, JsonRequestBehavior.AllowGet);
		}

		[Authorize]
		[HttpGet]
		public JsonResult GetPagedList(int facilityId, int reportId = 0, int page = 0)
		{
			var listView = new ListView<UnitProcessListItem>();

			if (reportId > 0)
			{
				// Unlike Get, this action applies no sorting, and the service receives the page
				// value together with a 0 argument.
				listView.List = UnitProcessService.GetUnitProcessListItemsByReport(reportId, page, 0);
			}
			else
			{
				listView.List = UnitProcessService.GetUnitProcessListItemsByFacility(facilityId, page, 0);
			}

			return Json(listView, JsonRequestBehavior.AllowGet);
		}

		[Authorize]
		[AppFacilityRoleValidation(AppUserRoleType.FacilityEditor, AppUserRoleType.AgencyEditor, AppUserRoleType.AgencyViewer, AppUserRoleType.FacilityViewer)]
		[Toggle]
		public ActionResult Details(int id, int facilityId, int reportId = 0)
		{
			var view = new UnitProcessDetailView();

			if (reportId > 0)
			{
				view.Report = UserService.FacilityData.GetReport(facilityId, reportId);
			}

			view.Item = UnitProcessService.GetUnitProcess(id);
			view.Fields = PageService.GetPageFields(GetPageContext(PageDisplayType.UnitProcess.ToString(), "Details"));
			// Custom fields are keyed by the report Number, or by 0 when there is no report.
			view.CustomFields = this.GetCustomFields(id, view.Report == null ? 0 : view.Report.Number, CustomFieldEntityType.UnitProcess);

			SetSelectedFacility(facilityId);

			return View(view);
		}

		[AppFacilityRoleValidation(AppUserRoleType.FacilityEditor, AppUserRoleType.AgencyEditor)]
		[Authorize]
		public ActionResult Add(int facilityId, int reportId = 0)
		{
			// Passing no unitProcessId makes the helper create a new entity of the current user's
			// kind.
			var dv = GetUnitProcessDetailView(reportId, facilityId);
			dv.Fields = PageService.GetPageFields(GetPageContext(PageDisplayType.UnitProcess.ToString(), "Edit"));

			// Adding a release point row here leaves the collection non-empty, so ManageLoad does
			// not add its own default row.
			if (SessionUtility.CurrentUser.IsAgencyUser())
			{
				dv.Item.UnitProcessReleasePoints.Add(new PublicUnitProcessReleasePoint());
			}
			else
			{
				dv.Item.UnitProcessReleasePoints.Add(new AgencyUnitProcessReleasePoint());
			}

			return ManageLoad(dv);
		}

		[AppFacilityRoleValidation(AppUserRoleType.FacilityEditor, AppUserRoleType.AgencyEditor)]
		[Authorize]
		[HttpPost]
		public ActionResult Add(UnitProcessDetailView dv, int facilityId, int reportId = 0)
		{
			// For non-agency users, the model-bound item is flagged with IsAdd = 1 before the
			// shared Manage path runs.
			if (!SessionUtility.CurrentUser.IsAgencyUser())
			{
				((PublicUnitProcess)dv.Item).IsAdd = 1;
			}

			return Manage(dv, facilityId, reportId);
		}

		[AppFacilityRoleValidation(AppUserRoleType.FacilityEditor, AppUserRoleType.AgencyEditor)]
		[Authorize]
		public ActionResult Edit(int id, int facilityId, int reportId = 0)
		{
			var dv = GetUnitProcessDetailView(reportId, facilityId, id);
			dv.Fields = PageService.GetPageFields(GetPageContext(PageDisplayType.UnitProcess.ToString(), "Edit"));
			return ManageLoad(dv);
		}

		[AppFacilityRoleValidation(AppUserRoleType.FacilityEditor, AppUserRoleType.AgencyEditor)]
		[Authorize]
		[HttpPost]
		public ActionResult Delete(int id, int facilityId, int reportId = 0)
		{
			// The item is reloaded by id rather than taken from posted data. The audit is written
			// before the attempt, so failed deletes are audited too.
			var dv = GetUnitProcessDetailView(reportId, facilityId, id);

			UserService.Audit(new AppEventModel(EventType.Audit, AppUser.User.Email, "Delete unit process", this.Request.UserHostAddress));

			try
			{
				UnitProcessService.Delete(dv.Item, dv.CustomFields);

				this.TempData["GlobalMessage"] = new SimpleMessage("The unit process was successfully deleted.", false);

				// On success the redirect keeps the report scope, so the user returns to the same
				// list.
				return RedirectToAction("List", new { reportId = dv.ReportId, facilityId = dv.FacilityId });
			}
			catch (CannotDeleteException ex)
			{
				// A CannotDeleteException message is shown to the user as it stands. Any other
				// exception is logged and replaced by a generic message.
				this.TempData["GlobalMessage"] = new SimpleMessage(ex.Message, true);
			}
			catch (System.Exception ex)
			{
				Log.Error("Emission Unit", ex);
				this.TempData["GlobalMessage"] = new SimpleMessage("Error while saving data. Please see logs for details.", true);
			}

			// On the failure path the lookup lists are rebuilt, because the edit form is
			// re-rendered instead of redirecting.
			dv.Item.UnitProcessReleasePointSelectionList = BuildReleasePointSelectList(dv.Item, dv.Report, facilityId);
			dv.EmissionUnits = reportId > 0 ? this.EmissionUnitService.GetEmissionUnitListItemsByReport(reportId)
										  : this.EmissionUnitService.GetEmissionUnitListItemsByFacility(facilityId);
			dv.Fields = PageService.GetPageFields(GetPageContext(PageDisplayType.UnitProcess.ToString(), "Edit"));

			return ManageLoad(dv);
		}

		[Authorize]
		[HttpPost]
		[AppFacilityRoleValidation(AppUserRoleType.FacilityEditor, AppUserRoleType.AgencyEditor)]
		public ActionResult Edit(UnitProcessDetailView dv, int facilityId, int reportId = 0)
		{
			return Manage(dv, facilityId, reportId);
		}
		#endregion Page Methods

		#region Private Methods
		/// <summary>
		/// Shared save path for Add and Edit. It binds, validates and updates, and on any failure
		/// re-renders the Manage view with all lookup data rebuilt.
		/// </summary>
		private ActionResult Manage(UnitProcessDetailView dv, int facilityId, int reportId = 0)
		{
			UnitProcess item;

			// An Id above zero loads the stored entity so unposted fields keep their values.
			// Otherwise item is null and a new entity is created below.
			item = dv.Item.Id > 0 ? this.UnitProcessService.GetUnitProcess(dv.Item.Id) : null;

			if (SessionUtility.CurrentUser.IsAgencyUser())
			{
				if (item == null)
				{
					item = new AgencyUnitProcess();
				}

				// TryUpdateModel copies posted fields with the "Item" prefix onto the entity. The
				// cast gives the binder the concrete agency or public type to bind.
				TryUpdateModel(item as AgencyUnitProcess, "Item");
			}
			else
			{
				if (item == null)
				{
					item = new PublicUnitProcess();
				}

				TryUpdateModel(item as PublicUnitProcess, "Item");
			}
			
			// The posted item is replaced by the bound entity, so validation and save work on it.
			dv.Item = item;
			dv.Item.Facility = (reportId > 0) ? FacilityService.GetFacilityByReport(reportId) : FacilityService.GetFacility(facilityId);

			if (dv.Item.ControlApproach != null && 
				dv.Item.ControlApproach.EntityControlDevices != null &&
				dv.Item.ControlApproach.EntityControlDevices.Count > 0)
			{
				// Each control device is reloaded by ControlDeviceId, so validation and the update
				// see the full device and not just the posted id.
				foreach (EntityControlDevice ecd in dv.Item.ControlApproach.EntityControlDevices)
				{
					ecd.ControlDevice = this.ControlDeviceService.GetControlDevice(ecd.ControlDeviceId);
				}
			}

			// Validator.Validate records errors in ModelState. The audit and save happen only when
			// it passes.
			if (Validator.Validate(dv, ModelState))
			{
				UserService.Audit(new AppEventModel(EventType.Audit, AppUser.User.Email, "Save unit process",
													this.Request.UserHostAddress));
				try
				{
					UnitProcessService.Update(dv);

					this.TempData["GlobalMessage"] = new SimpleMessage("The unit process was successfully updated.", false);

					return RedirectToAction("List", new { reportId = dv.ReportId, facilityId = dv.FacilityId });
				}
				catch (UniqueIdentifierException ex)
				{
					Log.Error("Unit Process", ex);
					this.TempData["GlobalMessage"] = new SimpleMessage(ex.Message, true);
				}
				catch (System.ApplicationException ex)
				{
					Log.Error("Unit Process", ex);
					this.TempData["GlobalMessage"] = new SimpleMessage(ex.Message, true);
				}
				catch (System.Exception ex)
				{
					Log.Error("Unit Process", ex);
					this.TempData["GlobalMessage"] = new SimpleMessage("Error while saving data. Please see logs for details.", true);
				}
			}
			else
			{
				// Validation failure shows the base controller's ErrorOnSave message, and the
				// field errors stay in ModelState for the view.
				this.TempData["GlobalMessage"] = new SimpleMessage(ErrorOnSave, true);
			}

			// Everything below runs only when the save did not redirect, restoring data that a
			// post does not carry.
			dv.PublicFacility = ReportService.FacilityData.GetReportFacility<PublicFacilityModel>(dv.ReportId);
			dv.Item.UnitProcessReleasePointSelectionList = BuildReleasePointSelectList(dv.Item, dv.Report, facilityId);
			// The report Number is fetched through GetAgencyReport only when reportId is above
			// zero, and 0 is used otherwise.
			dv.EmissionUnits = EmissionUnitService.GetOperationalEmissionUnits(facilityId,reportId,(reportId > 0) ? this.ReportService.GetAgencyReport(facilityId, reportId).Number : 0);
			dv.Fields = PageService.GetPageFields(GetPageContext(PageDisplayType.UnitProcess.ToString(), "Edit"));
			// The Scc class is looked up by UnitProcessClassCode so the form can show it again.
			dv.Item.Scc = UnitProcessService.EmissionUnitData.GetSingle<EpaUnitProcessClass>(x => x.Code == dv.Item.UnitProcessClassCode);

			return View("Manage", dv);
		}

		private ActionResult ManageLoad(UnitProcessDetailView dv)
		{
			// A null or empty collection is replaced by one blank entry so the form renders at
			// least one input row. Collections that already hold items are left untouched.
			if (dv.Item.EpaRegulationPrograms == null || dv.Item.EpaRegulationPrograms.Count == 0)
			{
				dv.Item.EpaRegulationPrograms = new List<SimpleLookupItem>();
				dv.Item.EpaRegulationPrograms.Add(new SimpleLookupItem());
			}

			if (dv.Item.RegulationPrograms == null || dv.Item.RegulationPrograms.Count == 0)
			{
				dv.Item.RegulationPrograms = new List<UnitProcessRegulationProgram>();
				dv.Item.RegulationPrograms.Add(new PublicUnitProcessRegulationProgram());
			}

			if (dv.Item.UnitProcessReleasePoints == null || dv.Item.UnitProcessReleasePoints.Count == 0)
			{
				dv.Item.UnitProcessReleasePoints = new List<UnitProcessReleasePoint>();
				dv.Item.UnitProcessReleasePoints.Add(new PublicUnitProcessReleasePoint());
			}

			return View("Manage", dv);
		}

		/// <summary>
		/// Builds the view for the Add, Edit and Delete actions. It loads the report and the report
		/// facility when reportId is above zero, and loads either the stored item or a new item of
		/// the user's kind.
		/// </summary>
		private UnitProcessDetailView GetUnitProcessDetailView(int reportId, int facilityId, int unitProcessId = 0)
		{
			var dv = new UnitProcessDetailView();

			if (reportId > 0)
			{
				dv.Report = UserService.FacilityData.GetReport(facilityId, reportId);
				dv.PublicFacility = ReportService.FacilityData.GetReportFacility<PublicFacilityModel>(reportId);
			}

			dv.CustomFields = this.GetCustomFields(unitProcessId, dv.Report == null ? 0 : dv.Report.Number, CustomFieldEntityType.UnitProcess);
			dv.ReportId = reportId;
			dv.FacilityId = facilityId;

			if (unitProcessId != 0)
			{
				dv.Item = UnitProcessService.GetUnitProcess(unitProcessId);
			}
			else
			{
				if (SessionUtility.CurrentUser.IsAgencyUser())
				{
					dv.Item = new AgencyUnitProcess();
					dv.Item.ControlApproach = new AgencyUnitProcessControlApproach();
				}
				else
				{
					dv.Item = new PublicUnitProcess();
					dv.Item.ControlApproach = new PublicUnitProcessControlApproach();
				}
			}

			// A stored entity without a control approach gets one of the user's kind, so the steps
			// below can reach EntityControlDevices.
			if (dv.Item.ControlApproach == null)
			{
				if (SessionUtility.CurrentUser.IsAgencyUser())
				{
					dv.Item.ControlApproach = new AgencyUnitProcessControlApproach();
				}
				else
				{
					dv.Item.ControlApproach = new PublicUnitProcessControlApproach();
				}
			}

			// When there are no devices, one device row with an empty ControlDevice is added so
			// the form has a device to edit.
			if (dv.Item.ControlApproach.EntityControlDevices .Count == 0)
			{
				if (SessionUtility.CurrentUser.IsAgencyUser())
				{
					dv.Item.ControlApproach.EntityControlDevices.Add(new AgencyUnitProcessControlDevice());
					dv.Item.ControlApproach.EntityControlDevices[0].ControlDevice = new AgencyControlDevice();
				}
				else
				{
					dv.Item.ControlApproach.EntityControlDevices.Add(new PublicUnitProcessControlDevice());
					dv.Item.ControlApproach.EntityControlDevices[0].ControlDevice = new PublicControlDevice();
				}
			}

			dv.Item.Facility = (reportId > 0) ? FacilityService.GetFacilityByReport(reportId) : FacilityService.GetFacility(facilityId);
			// The operational emission units use the report Number, or 0 when there is no report.
			dv.EmissionUnits = EmissionUnitService.GetOperationalEmissionUnits(facilityId,reportId,dv.Report != null ? dv.Report.Number : 0);
			dv.Item.UnitProcessReleasePointSelectionList = BuildReleasePointSelectList(dv.Item, dv.Report, facilityId);

			return dv;
		}

		/// <summary>
		/// Returns the release points offered in the dropdown, sorted by Identifier. It also
		/// includes every release point the unit process already references.
		/// </summary>
		private List<ReleasePoint> BuildReleasePointSelectList(UnitProcess up, AgencyReport report, int facilityId)
		{
			List<ReleasePoint> list;

			// A report with Id above zero supplies that report's release points. Otherwise the
			// facility's operational master release points are used.
			list = (report != null && report.Id > 0) ? UnitProcessService.GetUnitProcessReleasePointSelection(report != null ? report.Id : 0, report != null ? report.Number : 0)
				 : ReleasePointService.GetOperationalMasterReleasePoints(facilityId);

			foreach (UnitProcessReleasePoint rp in up.UnitProcessReleasePoints)
			{
				// Referenced points missing from the list are fetched one by one so the current
				// selection can still be displayed, and ids of 0 or less, which are blank rows,
				// are skipped. For example, with list ids 1 and 2 and references 2, 7 and 0, only
				// 7 is fetched and added.
				if (!list.Exists(x => x.Id == rp.ReleasePointId) && rp.ReleasePointId > 0)
				{
					list.Add(this.ReleasePointService.GetReleasePoint(report != null ? report.Id : 0, rp.ReleasePointId));
				}
			}

			return list.OrderBy(x => x.Identifier).ToList();
		}
		#endregion Private Methods
	}
}
