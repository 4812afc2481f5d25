using System;
using System.Web.Mvc;
using Eltatra.Models;
using Eltatra.Validation.Attribute;
using Eltatra.ViewModels;

namespace Eltatra.Controllers
{
    /// <summary>
    /// A facility user's facilities and reports, a report's home, the agency's page of one facility,
    /// the users of a facility and the agency's form to add a master facility.
    /// </summary>
    [HandleError]
    public class FacilityController : BaseController
    {
        /// <summary>
        /// The facilities of the signed-in user with their reports.
        /// </summary>
        [Authorize]
        public ActionResult List()
        {
            return View(FacilityService.GetFacilities(AppUser.User.Id));
        }

        /// <summary>
        /// The agency's page of one facility: its reports and its master inventory. Callers send
        /// the facility as facilityId (id is then a report), or as id alone.
        /// </summary>
        [Authorize]
        [AppRoleValidation(AppUserRoleType.AgencyAcceptor, AppUserRoleType.AgencyAdmin, AppUserRoleType.AgencyEditor,
            AppUserRoleType.AgencySubmitter, AppUserRoleType.AgencyViewer)]
        public ActionResult Home(int id = 0, int facilityId = 0)
        {
            if (facilityId == 0) facilityId = id;
            SetSelectedAgencyFacility(facilityId);

            var facility = (AgencyFacilityModel)FacilityService.GetFacility(facilityId);
            facility.AgencyReports = FacilityService.FacilityData.GetAgencyReportList(facilityId);
            return View(facility);
        }

        /// <summary>
        /// The agency's master facilities found by categories and reporting years; the chosen ones go on to
        /// Report/Generate through Session["SelectedFacilities"].
        /// </summary>
        [Authorize]
        [AppRoleValidation(AppUserRoleType.AgencyAdmin, AppUserRoleType.AgencyEditor)]
        [HttpGet]
        public ActionResult Search(string[] categoryCodes, int[] years, bool hasNullCategoryCode = false, bool hasNoReportsSubmitted = false)
        {
            ViewBag.Categories = FacilityService.FacilityData.GetCategories();
            ViewBag.Years = FacilityService.FacilityData.GetReportingYears();
            return View(FacilityService.GetFacilitiesByCategoriesAndYears(categoryCodes, years ?? new int[0], hasNullCategoryCode, hasNoReportsSubmitted));
        }

        [Authorize]
        [AppRoleValidation(AppUserRoleType.AgencyAdmin, AppUserRoleType.AgencyEditor)]
        [HttpPost]
        public ActionResult Search(FormCollection form)
        {
            Session["SelectedFacilities"] = form["selectedFacilities"];
            return RedirectToAction("Generate", "Report");
        }

        /// <summary>
        /// The home of one report (id, or reportId as the process-emission import sends it).
        /// </summary>
        [Authorize]
        [AppFacilityRoleValidation(AppUserRoleType.FacilityViewer, AppUserRoleType.FacilityEditor, AppUserRoleType.FacilitySubmitter,
            AppUserRoleType.FacilityAdmin, AppUserRoleType.AgencyViewer, AppUserRoleType.AgencyEditor, AppUserRoleType.AgencyAcceptor,
            AppUserRoleType.AgencySubmitter, AppUserRoleType.AgencyAdmin)]
        public ActionResult Report(int facilityId, int id = 0, int reportId = 0)
        {
            if (id == 0) id = reportId;

            var vm = new FacilityView();
            vm.Report = FacilityService.GetFacilityEmissionReport(facilityId, id);
            // An agency user works on the agency copy: not started until it exists, whatever the facility copy's state.
            if (AppUser.User.IsAgencyUser())
            {
                if (FacilityService.FacilityData.GetReportFacility<AgencyFacilityModel>(id) == null)
                    vm.Report.Status = ReportStatus.NotStarted;
                else if (vm.Report.Status == ReportStatus.NotStarted)
                    vm.Report.Status = ReportStatus.InProcess;
            }
            vm.User = AppUser;
            return View(vm);
        }

        /// <summary>
        /// The users of a facility (id); the roles checked are those on the selected facility, which
        /// links select with facilityId.
        /// </summary>
        [Authorize]
        [AppFacilityRoleValidation(AppUserRoleType.FacilityAdmin, AppUserRoleType.AgencyAdmin)]
        public ActionResult FacilityUser(int id)
        {
            SetSelectedFacility(id);
            return View(FacilityService.GetFacilityUsers(id));
        }

        [Authorize]
        [AppRoleValidation(AppUserRoleType.AgencyAdmin, AppUserRoleType.AgencyEditor)]
        [HttpGet]
        public ActionResult Add()
        {
            return View(new FacilityAddView(AppUser.User.Id));
        }

        [Authorize]
        [AppRoleValidation(AppUserRoleType.AgencyAdmin, AppUserRoleType.AgencyEditor)]
        [HttpPost]
        public ActionResult Add(FormCollection form)
        {
            var view = new FacilityAddView(AppUser.User.Id);
            TryUpdateModel(view);

            if (String.IsNullOrWhiteSpace(view.Facility.Identifier))
                ModelState.AddModelError("Facility.Identifier", "Required");
            if (String.IsNullOrWhiteSpace(view.Facility.FacName))
                ModelState.AddModelError("Facility.FacName", "Required");

            if (ModelState.IsValid)
            {
                try
                {
                    FacilityService.SaveAgencyFacility(view.Facility, view.UserId);
                    TempData["GlobalMessage"] = new SimpleMessage("The facility was successfully added.");
                    return RedirectToAction("Home", new { id = view.Facility.Id });
                }
                catch (UniqueIdentifierException e)
                {
                    ModelState.AddModelError("Facility.Identifier", e.Message);
                }
                catch (Exception e)
                {
                    Log.Error("Add Facility", e);
                    TempData["GlobalMessage"] = new SimpleMessage("Error while saving data. Please see logs for details.", true);
                }
            }

            return View(view);
        }
    }
}
