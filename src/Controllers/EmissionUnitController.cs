/*
 * Serves the emission unit pages for a facility or for one report: a list page with a record
 * count, JSON lists, details, and the add, edit and delete forms. Most actions choose their data
 * source by reportId, using report-scoped service calls when it is positive and facility-scoped
 * calls otherwise. GetEmissionUnitDetailView loads or creates the unit, and InitializeView then
 * adds one blank row to each empty collection so the form has a row to edit. Both posted Add and
 * posted Edit go through Manage. Manage binds the form onto the stored unit, validates and saves
 * it, then either redirects to the list or shows the Manage view again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using Eltatra.Models;
using Eltatra.Models.ErrorHandling;
using Eltatra.Service;
using Eltatra.ViewModels;
using Eltatra.Utility;
using Eltatra.Validation;
using Eltatra.Filter;
using Eltatra.Validation.Attribute;

#pragma warning disable 1591

namespace Eltatra.Controllers
{
    [HandleError]
    public class EmissionUnitController : BaseController
    {
        #region Services
        public IEmissionUnitService EmissionUnitService { get; set; }
        public IReportService ReportService { get; set; }
        public IControlDeviceService ControlDeviceService { get; set; }
        #endregion

        #region Action Methods

        /// <summary>
        /// Runs the base setup first, then throws if EmissionUnitService was not supplied;
        /// ReportService and ControlDeviceService get no such check here.
        /// </summary>
        public override void Init()
        {
            base.Init();
            ArgumentValidationUtility.ThrowOnNull(EmissionUnitService, "EmissionUnitService");
        }

        [Authorize]
        public ActionResult List(int facilityId, int reportId = 0, bool showMasterRecords = false)
        {
            SetSelectedFacility(facilityId);
            
            var view = new EmissionUnitView();
            view.Report = ReportService.GetAgencyReport(facilityId, reportId);
            // With no report (reportId 0), master records are always shown whatever
            // showMasterRecords says; with a report, the flag is passed through.
            view.ShowMasterRecords = reportId == 0 ? true : showMasterRecords;

            // Only the record count is computed here; the rows themselves are served by Get and
            // GetPagedList under the same reportId rule.
            if (reportId > 0) 
            {
                view.NumberOfRecords = EmissionUnitService.CountEmissionUnitsByReport(reportId);
            } 
            else 
            {
                view.NumberOfRecords = EmissionUnitService.CountEmissionUnitsByFacility(facilityId);
            }
            return View(view);
        }

        [HttpGet, Authorize]
        public JsonResult Get(int facilityId, int reportId = 0)
        {
            var view = new ListView<EmissionUnit>();
            view.List = reportId > 0 ? EmissionUnitService.GetEmissionUnitListByReport(reportId) : EmissionUnitService.GetEmissionUnitListByFacility(facilityId);
            // Sorted by Identifier so the client gets a stable order; GET must be allowed
            // explicitly because JsonResult refuses GET requests by default.
            view.List = view.List.OrderBy(x => x.Identifier).ToList();
            return Json(view, JsonRequestBehavior.AllowGet);
        }

        [Authorize]
        public JsonResult GetPagedList(int facilityId, int reportId = 0, int pageNum = 0, int pageSize = 0)
        {
            var view = new ListView<EmissionUnitListItem>();
            // Page number and size go to the service unchanged, both defaulting to 0; unlike Get,
            // the result is not sorted here.
            view.List = reportId > 0 ? EmissionUnitService.GetEmissionUnitListItemsByReport(reportId, pageNum, pageSize) : EmissionUnitService.GetEmissionUnitListItemsByFacility(facilityId, pageNum, pageSize);
            return Json(view, JsonRequestBehavior.AllowGet);
        }

        [Authorize]
        [Toggle]
        public ActionResult Details(int id, int reportId, int facilityId)
        {
            var view = GetEmissionUnitDetailView(facilityId, reportId, id);
            view.Fields = PageService.GetPageFields(GetPageContext("EmissionUnit", "Details"));
            SetSelectedFacility(facilityId);
            return View(view);
        }

        [Authorize]
        [AppFacilityRoleValidation(
             AppUserRoleType.FacilityEditor,
             AppUserRoleType.AgencyEditor)]
        public ActionResult Edit(int id, int facilityId, int reportId = 0)
        {
            var view = GetEmissionUnitDetailView(facilityId, reportId, id);
            view.Fields = PageService.GetPageFields(GetPageContext("EmissionUnit", "Edit"));
            return ManageLoad(view);
        }

        [Authorize]
        [AppFacilityRoleValidation(
             AppUserRoleType.FacilityEditor,
             AppUserRoleType.AgencyEditor)]
        [HttpPost]
        public ActionResult Delete(int id, int facilityId, int reportId = 0)
        {
            ActionResult result;
            // The detail view is built before the delete so that, on failure, the edit form can be
            // shown again with the unit still in it.
            var view = GetEmissionUnitDetailView(facilityId, reportId, id);
            // The audit entry is written before the delete is attempted, so it is recorded even
            // when the delete fails.
            UserService.Audit(new AppEventModel(EventType.Audit, AppUser.User.Email, "Delete control device Emission Report", Request.UserHostAddress));
            try
            {
                // The unit is fetched again by id and deleted together with its custom fields,
                // which are keyed by the report number, or 0 when no report was found.
                EmissionUnitService.Delete(EmissionUnitService.GetEmissionUnit(id), GetCustomFields(id, view.Report == null ? 0 : view.Report.Number, CustomFieldEntityType.EmissionUnit));
                TempData["GlobalMessage"] = new SimpleMessage("The emission unit was successfully deleted.");
                result = RedirectToAction("List", new { reportId, facilityId });
            }
            catch (CannotDeleteException e)
            {
                // A CannotDeleteException carries a reason meant for the user, so its message is
                // shown and the edit form is displayed again instead of redirecting.
                TempData["GlobalMessage"] = new SimpleMessage(e.Message, true);
                view.Fields = PageService.GetPageFields(GetPageContext("EmissionUnit", "Edit"));
                result = ManageLoad(view);
            }
            catch (Exception e)
            {
                Log.Error("Emission Unit", e);
                TempData["GlobalMessage"] = new SimpleMessage("Error while saving data. Please see logs for details.", true);
                view.Fields = PageService.GetPageFields(GetPageContext("EmissionUnit", "Edit"));
                result = ManageLoad(view);
            }            

            return result;
        }

        [Authorize]
        [AppFacilityRoleValidation(
             AppUserRoleType.FacilityEditor,
             AppUserRoleType.AgencyEditor)]
        public ActionResult Add(int id, int facilityId, int reportId = 0)
        {
            // No id is passed to the helper, so it creates a new agency or public unit instead of
            // loading one.
            var view = GetEmissionUnitDetailView(facilityId, reportId);
            view.Fields = PageService.GetPageFields(GetPageContext("EmissionUnit", "Edit"));
            // The new unit is tied to the facility found through the report when reportId is
            // positive, or through facilityId otherwise.
            view.Item.Facility = reportId > 0 ? FacilityService.GetFacilityByReport(reportId) : FacilityService.GetFacility(facilityId);
            view.Item.FacilityId = view.Item.Facility.Id;
            return ManageLoad(view);
        }
        #endregion        

        #region Helpers
        
        /// <summary>
        /// Builds the detail model shared by Details, Edit, Delete and Add in this order: the
        /// report when reportId &gt; 0, the unit, the default rows, then the custom fields, which
        /// depend on both the id and the report number.
        /// </summary>
        private EmissionUnitDetailView GetEmissionUnitDetailView(int facilityId, int reportId = 0, int id = 0)
        {
            var view = new EmissionUnitDetailView();

            if (reportId > 0) 
            {
                // With reportId 0, Report stays unset and the custom fields below use report
                // number 0.
                view.Report = UserService.FacilityData.GetReport(facilityId, reportId);
            }
                   
            // if this is blank, we'll setup the item below.
            if (id != 0) 
            {
                view.Item = EmissionUnitService.GetEmissionUnit(id);
            } 
            else 
            {
                // A new unit's concrete type follows the current user: agency users get
                // AgencyEmissionUnit and all others PublicEmissionUnit, which decides which
                // subtype rows InitializeView adds.
                if (SessionUtility.CurrentUser.IsAgencyUser())
                {
                    view.Item = new AgencyEmissionUnit();
                }
                else
                {
                    view.Item = new PublicEmissionUnit();
                }
            }

            // ManageLoad calls InitializeView again; that second pass adds nothing, because each
            // list it fills already holds one entry.
            InitializeView(view);

            view.CustomFields = GetCustomFields(id, view.Report == null ? 0 : view.Report.Number, CustomFieldEntityType.EmissionUnit);
            view.ReportId = reportId;
            view.FacilityId = facilityId;

            return view;
        }

        private ActionResult ManageLoad(EmissionUnitDetailView view)
        {
            InitializeView(view);
            return View("Manage", view);
        }

        /// <summary>
        /// A null regulation program list stays null, and only an empty one gets a blank entry.
        /// EntityControlDevices is expected to be non-null, because Count() is called on it
        /// directly.
        /// </summary>
        private void InitializeView(EmissionUnitDetailView view)
        {
            // Initialize any lists or related objects that need it.
            view.Item.UnitProcessIdentifiers = view.Item.UnitProcessIdentifiers ?? new List<string>();
            view.Item.RelatedUnitProcesses = view.Item.RelatedUnitProcesses ?? new List<UnitProcess>();

            // For example, an agency user editing a unit with no programs and no devices sees one
            // AgencyEmissionUnitRegulationProgram row and one AgencyUnitProcessControlDevice
            // holding a new AgencyControlDevice.
            if (SessionUtility.CurrentUser.IsAgencyUser())
            {
                if (view.Item.RegulationPrograms != null  && view.Item.RegulationPrograms.Count() == 0) view.Item.RegulationPrograms.Add(new AgencyEmissionUnitRegulationProgram());
                if (view.Item.EpaRegulationPrograms != null && view.Item.EpaRegulationPrograms.Count() == 0) view.Item.EpaRegulationPrograms.Add(new SimpleLookupItem());
                view.Item.ControlApproach = view.Item.ControlApproach ?? new AgencyEmissionUnitControlApproach();
                if (view.Item.ControlApproach.EntityControlDevices.Count() == 0)
                {
                    var cd = new AgencyUnitProcessControlDevice();
                    cd.ControlDevice = new AgencyControlDevice();
                    view.Item.ControlApproach.EntityControlDevices.Add(cd); 
                }
            }
            else
            {   
                // The same filling as above, using the public subtypes.
                if (view.Item.RegulationPrograms != null && view.Item.RegulationPrograms.Count() == 0) view.Item.RegulationPrograms.Add(new PublicEmissionUnitRegulationProgram());
                if (view.Item.EpaRegulationPrograms != null && view.Item.EpaRegulationPrograms.Count() == 0) view.Item.EpaRegulationPrograms.Add(new SimpleLookupItem());
                view.Item.ControlApproach = view.Item.ControlApproach ?? new PublicEmissionUnitControlApproach();
                if (view.Item.ControlApproach.EntityControlDevices.Count() == 0)
                {
                    var cd = new PublicUnitProcessControlDevice();
                    cd.ControlDevice = new PublicControlDevice();
                    view.Item.ControlApproach.EntityControlDevices.Add(cd);
                }
            }
        }

        /// <summary>
        /// Shared save path for the posted Add and Edit actions.
        /// </summary>
        [Authorize]
        [AppFacilityRoleValidation(
             AppUserRoleType.FacilityEditor,
             AppUserRoleType.AgencyEditor)]
        private ActionResult Manage(EmissionUnitDetailView dv, int facilityId, int reportId = 0)
        {
            // The stored unit is loaded by the posted Id, and the form values are bound onto it
            // under the "Item" prefix, so fields absent from the form keep their stored values.
            EmissionUnit eu = EmissionUnitService.GetEmissionUnit(dv.Item.Id);

            if (SessionUtility.CurrentUser.IsAgencyUser())
            {
                // The cast picks the subtype that matches the user. Invalid values are recorded in
                // ModelState, which Validator.Validate reads below.
                TryUpdateModel(eu as AgencyEmissionUnit, "Item");
            }
            else
            {
                TryUpdateModel(eu as PublicEmissionUnit, "Item");
            }
            // Facility is set on the server side, through the report or the facility id, and is
            // not taken from the posted form.
            eu.Facility = reportId > 0 ? FacilityService.GetFacilityByReport(reportId) : FacilityService.GetFacility(facilityId);
            eu.FacilityId = eu.Facility.Id;
            if (!SessionUtility.CurrentUser.IsAgencyUser())
            {
                ((PublicEmissionUnit)dv.Item).IsAdd = 1;
            }

            // From here on, the bound stored unit replaces the posted item in the view model, and
            // the report is reloaded for it.
            dv.Item = eu;
            dv.Report = ReportService.GetAgencyReport(facilityId, reportId);

            if (dv.Item.ControlApproach != null && dv.Item.ControlApproach.EntityControlDevices != null && dv.Item.ControlApproach.EntityControlDevices.Count > 0)
            {
                // Each linked control device object is reloaded from its ControlDeviceId before
                // validation.
                foreach (var cd in dv.Item.ControlApproach.EntityControlDevices)
                {
                    cd.ControlDevice = ControlDeviceService.GetControlDevice(cd.ControlDeviceId);
                }

            }

            // On success the save is audited, the unit and its custom fields are updated, and the
            // user is redirected using the view model's ReportId and FacilityId rather than the
            // action parameters.
            if (Validator.Validate(dv, ModelState))
            {
                UserService.Audit(new AppEventModel(EventType.Audit, AppUser.User.Email, "Save emission unit", Request.UserHostAddress));
                try
                {
                    EmissionUnitService.Update(dv.Item, dv.CustomFields);
                    TempData["GlobalMessage"] = new SimpleMessage("The emission unit was successfully updated.");
                    return RedirectToAction("List", new { reportId = dv.ReportId, facilityId = dv.FacilityId });
                }
                catch (UniqueIdentifierException e)
                {
                    // Duplicate identifiers and application errors show their own message, and any
                    // other exception shows a generic notice; all three fall through to show the
                    // form again.
                    Log.Error("Emission Unit", e);
                    TempData["GlobalMessage"] = new SimpleMessage(e.Message, true);
                }
                catch (ApplicationException e)
                {
                    Log.Error("Emission Unit", e);
                    TempData["GlobalMessage"] = new SimpleMessage(e.Message, true);
                }
                catch (Exception e)
                {
                    Log.Error("Emission Unit", e);
                    TempData["GlobalMessage"] = new SimpleMessage("Validation error. Please correct issues on all highlighted tabs and then save your changes again.", true);
                }
            }
            else
            {
                TempData["GlobalMessage"] = new SimpleMessage(ErrorOnSave, true);
            }

            // Facility and page fields are restored before the Manage view is rendered again.
            dv.Item.Facility = reportId > 0 ? FacilityService.GetFacilityByReport(reportId) : FacilityService.GetFacility(facilityId);
            dv.Item.FacilityId = dv.Item.Facility.Id; 
            dv.Fields = PageService.GetPageFields(GetPageContext("EmissionUnit", "Edit"));
            return View("Manage", dv);
        }

        [Authorize]
        [AppFacilityRoleValidation(
             AppUserRoleType.FacilityEditor,
             AppUserRoleType.AgencyEditor)]
        [HttpPost]
        public ActionResult Add(EmissionUnitDetailView dv,  int facilityId, int reportId = 0)
        {
            return Manage(dv, facilityId, reportId);
        }

        [Authorize]
        [AppFacilityRoleValidation(
             AppUserRoleType.FacilityEditor,
             AppUserRoleType.AgencyEditor)]
        [HttpPost]
        public ActionResult Edit(EmissionUnitDetailView dv, int facilityId, int reportId = 0)
        {
            return Manage(dv, facilityId, reportId);
        }
        #endregion
    }
}
