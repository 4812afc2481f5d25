/*
 * Serves the release point pages for a facility or report: a list page with a record count, JSON
 * lists, details, and the add, edit and delete forms. The JSON list picks its source by the most
 * specific id it is given. Detail models come from two BuildReleasePointView overloads. One builds
 * a fresh model from a release point and loads its custom fields; the other refreshes a posted
 * model and keeps its custom fields. Posted Add binds onto the posted release point, while posted
 * Edit binds onto the stored one; both validate, save and redirect to the list, or show the form
 * again.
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
using Eltatra.Validation;
using Eltatra.Filter;
using Eltatra.Validation.Attribute;

#pragma warning disable 1591

namespace Eltatra.Controllers
{
    [HandleError]
    public class ReleasePointController : BaseController
    {
        #region Services
        public IReleasePointService ReleasePointService { get; set; }
        public IReportService ReportService { get; set; }
        #endregion

        #region Action Methods

        /// <summary>
        /// Base setup runs first; only ReleasePointService is checked for null here.
        /// </summary>
        public override void Init()
        {
            base.Init();
            ArgumentValidationUtility.ThrowOnNull(ReleasePointService, "ReleasePointService");
        }

        [Authorize]
        public ActionResult List(int facilityId, bool showMasterRecords = false, int reportId = 0, int page = 0)
        {
            SetSelectedFacility(facilityId);

            var view = new ReleasePointView();
            // The flag is passed through as given, also when reportId is 0.
            view.ShowMasterRecords = showMasterRecords;
            // The report is looked up through the facility service by facility and report id.
            view.Report = FacilityService.GetFacilityEmissionReport(facilityId, reportId);

            // Only the count is produced here: a positive reportId counts the report's release
            // points, otherwise the facility's are counted.
            if (reportId > 0)
            {
                view.NumberOfRecords = ReleasePointService.CountReleasePointsByReport(reportId);
            }
            else
            {
                view.NumberOfRecords = ReleasePointService.CountReleasePointsByFacility(facilityId);
            }

            return View(view);
        }

        [Authorize, Toggle, HttpGet]
        public ActionResult Details(int id, int facilityId, int reportId = 0)
        {
            // The action name "Details" makes BuildReleasePointView skip PrepareView, so the
            // location is shown as stored.
            var view = BuildReleasePointView("Details", reportId, facilityId, ReleasePointService.GetReleasePoint(reportId, id));
            SetSelectedFacility(facilityId);
            return View(view);
        }

        [Authorize, HttpGet]
        public JsonResult Get(int reportId = 0, int facilityId = 0, bool showMasterRecords = false, int unitProcessId = 0, int emissionUnitId = 0)
        {
            var view = new ListView<ReleasePoint>();
            // Sources are tried in order: unit process, emission unit, report, then the facility's
            // master release points for agency users. For example, unitProcessId 5 with reportId 9
            // returns only the unit process's points.
            if (unitProcessId > 0) 
            {
                view.List = ReleasePointService.GetReleasePointsByUnitProcess(unitProcessId);
            }
            else if (emissionUnitId > 0) 
            {
                view.List = ReleasePointService.GetReleasePointsByEmissionUnit(emissionUnitId);
            }
            else if (reportId > 0)
            {
                view.List = ReleasePointService.GetReleasePoints(reportId);
            }
            else if (SessionUtility.CurrentUser.IsAgencyUser() && facilityId > 0)
            {
                view.List = ReleasePointService.GetMasterReleasePoints(facilityId).ToList();
            }

            // Sorted by Identifier so the client gets a stable order.
            view.List = view.List.OrderBy(x => x.Identifier).ToList();
            return Json(view, JsonRequestBehavior.AllowGet);
        }

        [Authorize, HttpGet]
        public JsonResult GetPagedList(int reportId = 0, int facilityId = 0, int page = 0)
        {
            var view = new ListView<ReleasePoint>();
            if (reportId > 0) 
            {
                // Page size 0 is passed in both branches; for a public user with no report, no
                // list is fetched.
                view.List = ReleasePointService.GetReleasePoints(reportId, page, 0);
            } 
            else if (SessionUtility.CurrentUser.IsAgencyUser() && facilityId > 0)
            {
                view.List = ReleasePointService.GetReleasePointsByFacility(facilityId, page, 0);
            }
            return Json(view, JsonRequestBehavior.AllowGet);
        }

        [AppFacilityRoleValidation(
             AppUserRoleType.FacilityEditor,
             AppUserRoleType.AgencyEditor), HttpGet, Authorize]
        public ActionResult Add(int reportId, int facilityId)
        {
            ReleasePoint rp;
            if (SessionUtility.CurrentUser.IsAgencyUser())
            {
                // Agency users get a point already tied to the facility, found through the report
                // when reportId is positive; public users get a point with no facility set.
                rp = new AgencyReleasePoint();
                rp.Facility = reportId > 0 ? FacilityService.GetFacilityByReport(reportId) : FacilityService.GetFacility(facilityId);
            }
            else
            {
                rp = new PublicReleasePoint();
            }

            ReleasePointDetailView view = BuildReleasePointView("Add", reportId, facilityId, rp);
            return View("Add", view);
        }

        [HttpPost, Authorize, AppFacilityRoleValidation(
             AppUserRoleType.FacilityEditor,
             AppUserRoleType.AgencyEditor)]
        public ActionResult Add(ReleasePointDetailView rpdv, int reportId, int facilityId)
        {
            if (SessionUtility.CurrentUser.IsAgencyUser())
            {
                // The form is bound onto the posted release point itself, cast to the subtype for
                // the current user, under the "CurrentReleasePoint" prefix.
                TryUpdateModel(rpdv.CurrentReleasePoint as AgencyReleasePoint, "CurrentReleasePoint");
            }
            else
            {
                TryUpdateModel(rpdv.CurrentReleasePoint as PublicReleasePoint, "CurrentReleasePoint");
            }

            
            // Public points are flagged as being added.
            if (!SessionUtility.CurrentUser.IsAgencyUser())
            {
                ((PublicReleasePoint)rpdv.CurrentReleasePoint).IsAdd = true;
            }

            FacilityView view = new FacilityView();
            // The facility is resolved on the server and set on the point before validation.
            view.Facility = reportId > 0 ? FacilityService.GetFacilityByReport(reportId) : FacilityService.GetFacility(facilityId);
            rpdv.CurrentReleasePoint.Facility = view.Facility;
            rpdv.CurrentReleasePoint.FacilityId = view.Facility.Id;

            // On success the point is added with its posted custom fields and the user goes back
            // to the list.
            if (Validator.Validate(rpdv, ModelState))
            {
                try
                {
                    ReleasePointService.AddReleasePoint(rpdv.CurrentReleasePoint, rpdv.CustomFields);
                    TempData["GlobalMessage"] = new SimpleMessage("The release point was successfully saved.");
                    return RedirectToAction("List", new { reportId = reportId, facilityId = facilityId });
                }
                catch (UniqueIdentifierException e)
                {
                    // Duplicate identifiers and application errors show their own message, and
                    // other exceptions a generic one; all of them fall through to show the form
                    // again.
                    Log.Error("Release Point", e);
                    TempData["GlobalMessage"] = new SimpleMessage(e.Message, true);
                }
                catch (ApplicationException e)
                {
                    Log.Error("Release Point", e);
                    TempData["GlobalMessage"] = new SimpleMessage(e.Message, true);
                }
                catch (Exception e)
                {
                    Log.Error("Release Point", e);
                    TempData["GlobalMessage"] = new SimpleMessage("Error while saving data. Please see logs for details.", true);
                }
                
            }

            // This error text is set on every path that reaches this line, including after a
            // caught save exception, alongside any GlobalMessage.
            TempData["GlobalErrorMessage"] = "Validation error. Please correct issues on all highlighted tabs and then save your changes again.";
            rpdv.CurrentReleasePoint.Facility = view.Facility;
            // The posted model is reused, so the entered values and custom fields are kept, and
            // PrepareView runs on it again.
            ReleasePointDetailView rpvd = BuildReleasePointView("Add", reportId, facilityId, rpdv);
            return View(rpvd);
        }

        [Authorize, HttpGet, AppFacilityRoleValidation(
             AppUserRoleType.FacilityEditor,
             AppUserRoleType.AgencyEditor)]
        public ActionResult Edit(int id, int facilityId, int reportId = 0)
        {
            // The "Edit" action runs PrepareView, so a point that uses the facility site location
            // is shown with a blank Location.
            ReleasePointDetailView view = BuildReleasePointView("Edit", reportId, facilityId, ReleasePointService.GetReleasePoint(reportId, id));
            SetSelectedFacility(facilityId);
            return View(view);
        }

        [HttpPost, Authorize, AppFacilityRoleValidation(
             AppUserRoleType.FacilityEditor,
             AppUserRoleType.AgencyEditor)]
        public ActionResult Edit(ReleasePointDetailView rpdv, int facilityId, int reportId = 0)
        {
            // The stored point is loaded by the posted Id and the form is bound onto it, so fields
            // absent from the form keep their stored values.
            rpdv.CurrentReleasePoint = ReleasePointService.GetReleasePoint(reportId, rpdv.CurrentReleasePoint.Id);

            if (SessionUtility.CurrentUser.IsAgencyUser())
            {
                TryUpdateModel(rpdv.CurrentReleasePoint as AgencyReleasePoint, "CurrentReleasePoint");
            }
            else
            {
                TryUpdateModel(rpdv.CurrentReleasePoint as PublicReleasePoint, "CurrentReleasePoint");
            }

            // On success the point is updated with the posted custom fields; this save has no
            // try/catch, so exceptions leave the action.
            if (Validator.Validate(rpdv, ModelState))
            {
                ReleasePointService.UpdateReleasePoint(rpdv.CurrentReleasePoint, rpdv.CustomFields);
                TempData["GlobalMessage"] = new SimpleMessage("The release point was successfully updated.");
                return RedirectToAction("List", new { reportId = reportId, facilityId = facilityId});
            }

            TempData["GlobalErrorMessage"] = "Validation error. Please correct issues on all highlighted tabs and then save your changes again.";
            // Failed validation shows the edit form again, and agency users also get the point's
            // facility reloaded from its FacilityId.
            ReleasePointDetailView rpvd = BuildReleasePointView("Edit", reportId, facilityId, rpdv);
            if (SessionUtility.CurrentUser.IsAgencyUser())
            {
                rpvd.CurrentReleasePoint.Facility = FacilityService.GetFacility(rpdv.CurrentReleasePoint.FacilityId);
            }
            return View(rpvd);
        }

        [HttpPost, Authorize, AppFacilityRoleValidation(
             AppUserRoleType.FacilityEditor,
             AppUserRoleType.AgencyEditor)]
        public ActionResult Delete(int id, int reportId, int facilityId)
        {
            try
            {
                ReleasePointService.DeleteReleasePoint(id, GetCustomFields(id, reportId, CustomFieldEntityType.ReleasePoint));
                TempData["GlobalMessage"] = new SimpleMessage("The release point was successfully deleted.");
                return RedirectToAction("List", new { reportId = reportId, facilityId = facilityId });
            }
            catch (Exception e)
            {
                // Any exception's message is shown, and the user is sent back to the edit page of
                // the same point.
                TempData["GlobalMessage"] = new SimpleMessage(e.Message, true);
                return RedirectToAction("Edit", new { id = id, reportId = reportId, facilityId = facilityId });
            }
        }

        #endregion

        #region Helpers
        /// <summary>
        /// Refreshes a posted model by reloading the report and page fields and running
        /// PrepareView, but keeps the model's CustomFields as posted.
        /// </summary>
        private ReleasePointDetailView BuildReleasePointView(string action, int reportId, int facilityId, ReleasePointDetailView rpdv)
        {
            rpdv.Report = ReportService.GetAgencyReport(facilityId, reportId);
            rpdv.Fields = PageService.GetPageFields(GetPageContext("ReleasePoint", action));
            PrepareView(rpdv);

            return rpdv;
        }

        private ReleasePointDetailView BuildReleasePointView(string action, int reportId, int facilityId, ReleasePoint rp)
        {
            // Custom fields are keyed by the point's id and the report number, or 0 when no report
            // is found.
            var rpdv = new ReleasePointDetailView(ReportService.GetAgencyReport(facilityId, reportId), rp);
            rpdv.Fields = PageService.GetPageFields(GetPageContext("ReleasePoint", action));
            rpdv.CustomFields = GetCustomFields(rp.Id, rpdv.Report == null ? 0 : rpdv.Report.Number, CustomFieldEntityType.ReleasePoint);
            // The action name is compared case-insensitively, so "Details" and "details" both skip
            // PrepareView.
            if (action.ToLower() != "details")
            {
                PrepareView(rpdv);
            }
            return rpdv;
        }    

        private void PrepareView(ReleasePointDetailView rpdv)
        {
            // When the point uses the facility site location, its own Location is replaced with an
            // empty GeographicLocation before the view renders.
            if (rpdv.CurrentReleasePoint.UsesFacilitySiteLocation)
            {
                rpdv.CurrentReleasePoint.Location = new GeographicLocation();
            }
        }
        #endregion
    }
}
