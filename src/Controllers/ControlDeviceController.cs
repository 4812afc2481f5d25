/*
 * Handles control devices that belong to a facility or to one of its reports, serving MVC pages
 * and JSON lists. List renders a page holding only a record count, while Get and GetPagedList
 * return the device rows as JSON. Details, Edit and Add build their view through
 * GetControlDeviceDetailView and share the "Manage" view. Posted edits and adds go through Manage,
 * which reloads the stored device, binds the posted "Item" fields onto it by user kind, validates,
 * saves and then redirects to List or redisplays the form. Status text reaches the next request
 * through TempData.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using Eltatra.Models;
using Eltatra.Service;
using Eltatra.Utility;
using Eltatra.ViewModels;
using Eltatra.Validation.Attribute;
using Eltatra.Filter;
using Eltatra.Models.ErrorHandling;

namespace Eltatra.Controllers
{
	[HandleError]
	public class ControlDeviceController : BaseController
	{
        #region Properties

        /// <summary>
        /// Backing field for the service that every action depends on; it is assigned only through
        /// the public setter below.
        /// </summary>
        private ControlDeviceService _controlDeviceService;

        public ControlDeviceService ControlDeviceService
        {
            get { return this._controlDeviceService; }
            set { this._controlDeviceService = value; }
        }

        #endregion

        #region Init

        /// <summary>
        /// Calls the base Init first, then passes ControlDeviceService to
        /// ArgumentValidationUtility.ThrowOnNull, so the service must be set before Init runs.
        /// </summary>
        public override void Init()
        {
            base.Init();
            ArgumentValidationUtility.ThrowOnNull(this.ControlDeviceService, "ControlDeviceService");
        }

        protected override void OnActionExecuting(ActionExecutingContext filterContext)
        {
            base.OnActionExecuting(filterContext);
            // Before every action, the base controller's ErrorOnSave value is copied into
            // TempData; Manage replaces it with its own text when validation fails.
            TempData["GlobalErrorMessage"] = ErrorOnSave;
        }

        #endregion

        #region Actions

		[AuthorizeAttribute]
        public ActionResult List(int facilityId, int reportId = 0, int page = 0 )
        {
            this.SetSelectedFacility( facilityId );
			ControlDeviceView view = new ControlDeviceView();
            // A positive reportId scopes the count to that report; otherwise the count covers the
            // whole facility and ShowMasterRecords is set so the page lists facility-level
            // records.
            if (reportId > 0)
            {
                view.Report = this.UserService.FacilityData.GetReport(facilityId, reportId);
                view.NumberOfRecords = this.ControlDeviceService.CountControlDevicesByReport(reportId);
            }
            else
            {
                view.NumberOfRecords = this.ControlDeviceService.CountControlDevicesByFacility(facilityId);
                view.ShowMasterRecords = true;
            }
            return View(view);
        }

        [HttpGet]
		[AuthorizeAttribute]
        public JsonResult Get(int facilityId = 0, int reportId = 0, int emissionUnitId = 0, int unitProcessId = 0, bool showMasterRecords = false)
        {
			ListView<ControlDeviceModel> devices = new ListView<ControlDeviceModel>();

            // Filters are checked in a fixed order and only the first match is used: unit process,
            // then emission unit, then report, then facility. For example, unitProcessId=5 with
            // emissionUnitId=3 returns only the devices for unit process 5.
            if (unitProcessId > 0)
            {
                devices.List = this.ControlDeviceService.GetControlDevicesByUnitProcess(unitProcessId);
            }
            else if (emissionUnitId > 0)
            {
                devices.List = this.ControlDeviceService.GetControlDevicesByEmissionUnit(emissionUnitId);
            }
            else if(!showMasterRecords && reportId > 0)
            {
                devices.List = this.ControlDeviceService.GetControlDeviceListByReport(reportId);
            }
            else
            {
                devices.List = this.ControlDeviceService.GetControlDeviceListByFacility(facilityId);
            }

            // Whichever branch ran, the rows are sorted by Identifier before they are serialized.
            devices.List = devices.List.OrderBy(x => x.Identifier).ToList();

            return Json(devices, JsonRequestBehavior.AllowGet);
        }

		[AuthorizeAttribute]
        [HttpGet]
        public JsonResult GetPagedList(int facilityId = 0, int reportId = 0, int page = 0 )
        {
			ListView<ControlDeviceModel> devices = new ListView<ControlDeviceModel>();
            // A positive reportId takes precedence over facilityId, and page is passed through to
            // the service unchanged.
            if( reportId > 0 )
            {
                devices.List = this.ControlDeviceService.GetControlDeviceListByReport( reportId, page, 0 );
            }
            else
            {
                devices.List = this.ControlDeviceService.GetControlDeviceListByFacility(facilityId, page, 0);
            }
            return Json(devices, JsonRequestBehavior.AllowGet);
        }

        [Toggle]
		[AuthorizeAttribute]
        public ActionResult Details(int id, int reportId, int facilityId)
        {
            ControlDeviceDetailView view = this.GetControlDeviceDetailView( reportId, facilityId, id );
            // Field definitions are loaded for the "Details" page context, while Edit, Add and the
            // Manage redisplay use the "Edit" context.
            view.Fields = PageService.GetPageFields(GetPageContext("ControlDevice", "Details"));
            this.SetSelectedFacility( facilityId );

            return View(view);
        }

		[AuthorizeAttribute]
		[AppFacilityRoleValidation(AppUserRoleType.FacilityEditor, AppUserRoleType.AgencyEditor)]
        public ActionResult Edit( int id, int reportId, int facilityId )
        {
            ControlDeviceDetailView view = this.GetControlDeviceDetailView(reportId, facilityId, id);
            view.Fields = PageService.GetPageFields(GetPageContext("ControlDevice", "Edit"));

            return ManageLoad( view );
        }

        [AppFacilityRoleValidation(AppUserRoleType.FacilityEditor, AppUserRoleType.AgencyEditor)]
		[AuthorizeAttribute]
		[HttpPost]
        public ActionResult Delete(int id, int reportId, int facilityId )
        {
            var controlDevice = this.GetControlDeviceDetailView(reportId, facilityId, id);            
            // The audit entry is written before the delete is attempted, so it is recorded even
            // when the delete fails.
            UserService.Audit(new AppEventModel(EventType.Audit, this.AppUser.User.Email, "Delete control device Emission Report", Request.UserHostAddress));
            try
            {
                this.ControlDeviceService.Delete(controlDevice.Item, controlDevice.CustomFields);
                TempData["GlobalMessage"] = new SimpleMessage("The control device emission report was successfully deleted.");

                return RedirectToAction("List", new { reportId = controlDevice.ReportId, facilityId = controlDevice.FacilityId });
            }
            catch (CannotDeleteException err)
            {
                BaseController.Log.Error("Control Device", err);
                TempData["GlobalMessage"] = new SimpleMessage(err.Message, true);
            }
            catch (Exception ex)
            {
                BaseController.Log.Error("Control Device", ex);
                TempData["GlobalMessage"] = new SimpleMessage("Error while deleting data. Please see logs for details.", true);
            }

            // After a failed delete, the already-built view is shown again in the Manage form
            // instead of redirecting.
            return ManageLoad(controlDevice);
        }

		[AuthorizeAttribute]
		[HttpPost]
		[AppFacilityRoleValidation(AppUserRoleType.FacilityEditor, AppUserRoleType.AgencyEditor)]
        public ActionResult Edit( ControlDeviceDetailView dv, int reportId, int facilityId )
        {
            return Manage( dv, reportId, facilityId );
        }

		[AppFacilityRoleValidation(AppUserRoleType.FacilityEditor, AppUserRoleType.AgencyEditor)]
		[AuthorizeAttribute]
		public ActionResult Add( int reportId, int facilityId )
        {
            // An id of 0 makes GetControlDeviceDetailView create a new, empty device of the type
            // that matches the current user.
            ControlDeviceDetailView view = this.GetControlDeviceDetailView(reportId, facilityId, 0);
            view.Fields = PageService.GetPageFields(GetPageContext("ControlDevice", "Edit"));
            return ManageLoad(view);
        }

		[AuthorizeAttribute]
		[HttpPost]
		[AppFacilityRoleValidation(AppUserRoleType.FacilityEditor, AppUserRoleType.AgencyEditor)]
        public ActionResult Add(ControlDeviceDetailView dv, int reportId, int facilityId)
        {
            // For non-agency users the posted Item is cast to PublicControlDevice, and the cast
            // throws if the bound Item is of another type.
            if (!SessionUtility.CurrentUser.IsAgencyUser()) {
                ((PublicControlDevice)dv.Item).IsAdd = true;
            }
            return Manage( dv, reportId, facilityId );
        }

		[AppFacilityRoleValidation(AppUserRoleType.FacilityEditor, AppUserRoleType.AgencyEditor)]
		[AuthorizeAttribute]
		private ActionResult Manage( ControlDeviceDetailView dv, int reportId, int facilityId )
		{
            // The stored device is reloaded by the posted Id, and the posted values are then
            // applied onto that instance rather than saving the posted object directly.
            ControlDeviceModel target = this.ControlDeviceService.GetControlDevice(dv.Item.Id);
            if (SessionUtility.CurrentUser.IsAgencyUser())
            {
                // TryUpdateModel binds form values under the "Item" prefix, and the `as` cast
                // picks the agency or public field set for the current user; a type mismatch
                // passes null.
                TryUpdateModel(target as AgencyControlDevice, "Item");
            }
            else {
                TryUpdateModel(target as PublicControlDevice, "Item");
            }

            // The bound, reloaded device replaces the posted one, so validation and saving both
            // see the merged values.
            dv.Item = target;
            
            if (Validator.Validate(dv, ModelState))
            {
                UserService.Audit(new AppEventModel(EventType.Audit, this.AppUser.User.Email, "Save control device", Request.UserHostAddress));
                try
                {
                    // A device with no facility yet gets one resolved from the report when
                    // reportId is positive, otherwise from facilityId, and its FacilityId is
                    // copied from it.
                    if (dv.Item.FacilityId == 0)
                    {
                        dv.Item.Facility = (reportId > 0) ? this.FacilityService.GetFacilityByReport(reportId) : this.FacilityService.GetFacility(facilityId);
                        dv.Item.FacilityId = dv.Item.Facility.Id;
                    }
                    this.ControlDeviceService.Update(dv);
                    TempData["GlobalMessage"] = new SimpleMessage("The control device was successfully updated.");
                    
                    // The redirect uses the ReportId and FacilityId bound from the posted view
                    // model.
                    return RedirectToAction("List", new { reportId = dv.ReportId, facilityId = dv.FacilityId });
                }
                catch (UniqueIdentifierException aex)
                {
                    BaseController.Log.Error("Control Device", aex);
                    TempData["GlobalMessage"] = new SimpleMessage(aex.Message, true);
                }
                catch (ApplicationException aex)
                {
                    BaseController.Log.Error("Control Device", aex);
                    TempData["GlobalMessage"] = new SimpleMessage(aex.Message, true);
                }
                catch (Exception ex)
                {
                    BaseController.Log.Error("Control Device", ex);
                    TempData["GlobalMessage"] = new SimpleMessage(ex.Message, true);
                }
            }
            else
            {
                TempData["GlobalErrorMessage"] = "Validation error. Please correct issues on all highlighted tabs and then save your changes again.";
            }
            // On any failure path, Facility and Fields are rebuilt because the redisplayed
            // "Manage" view needs them.
            dv.Item.Facility = (reportId > 0) ? this.FacilityService.GetFacilityByReport(reportId) : this.FacilityService.GetFacility(facilityId);
            dv.Fields = PageService.GetPageFields(GetPageContext("ControlDevice", "Edit"));
                        
            return View("Manage", dv);
        }

        /// <summary>
        /// Edit, Add and the failure path of Delete all render the shared "Manage" view with no
        /// further processing.
        /// </summary>
        private ActionResult ManageLoad(ControlDeviceDetailView dv)
        {
            return View("Manage", dv);
        }
			
        private ControlDeviceDetailView GetControlDeviceDetailView(int reportId, int facilityId, int id = 0)
        {
            ControlDeviceDetailView view = new ControlDeviceDetailView();
            // The report is loaded only for a positive reportId, so view.Report stays null for
            // facility-level devices.
            if (reportId > 0)
            {
                view.Report = this.UserService.FacilityData.GetReport(facilityId, reportId);
            }
            // A nonzero id loads the stored device; otherwise a new AgencyControlDevice or
            // PublicControlDevice is created to match the current user.
            if (id != 0) {
	view.Item = this.ControlDeviceService.GetControlDevice( id );
            } else {
    if (SessionUtility.CurrentUser.IsAgencyUser()) {
	        view.Item = new AgencyControlDevice();
    } else {
	    view.Item = new PublicControlDevice();
    }
}

            // Custom fields are keyed by the device id and the report Number, and 0 is passed as
            // the number when there is no report.
            view.CustomFields = GetCustomFields(id, view.Report == null ? 0 : view.Report.Number, CustomFieldEntityType.ControlDevice);
            view.ReportId = reportId;
            view.FacilityId = facilityId;
            // Facility is resolved with the same report-first rule that Manage uses.
            view.Item.Facility = (reportId > 0)? this.FacilityService.GetFacilityByReport(reportId): this.FacilityService.GetFacility(facilityId);
            // A pollutant list that exists but is empty gets one blank pollutant of the user's
            // matching type; a null list is left as it is.
            if (view.Item.Pollutants != null && view.Item.Pollutants.Count == 0)
            {
    if (SessionUtility.CurrentUser.IsAgencyUser()) {

                view.Item.Pollutants.Add(new AgencyControlDevicePollutant());
    } else {
                view.Item.Pollutants.Add(new PublicControlDevicePollutant());
    }
    }
            return view;
        }

        #endregion
	}
}
