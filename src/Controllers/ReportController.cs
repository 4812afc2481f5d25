/*
 * Drives the emissions report workflow for agency and facility users: loading submitted reports,
 * generating and editing yearly reports, starting and completing review, and filing repudiation
 * and amendment requests. Most actions call ReportService or DocumentService inside a try block,
 * log failures, and pass the outcome to the next page through TempData["GlobalMessage"]. Most then
 * redirect to Agency or Facility pages. The facility-centred views share
 * GetFacilityReportViewModel, which selects the facility first and then loads the facility, the
 * report and custom fields. Init requires ReportService and the save error text to be configured.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.Mvc;
using Eltatra.Models;
using Eltatra.ViewModels;
using Eltatra.Service;
using Eltatra.Validation.Attribute;
using Eltatra.Utility;
using System.Web.Routing;

namespace Eltatra.Controllers
{
    [HandleError]
    public class ReportController : BaseController
    {
        #region Public Properties

        /// <summary>
        /// Required: Init throws if this is not set.
        /// </summary>
        public IReportService ReportService { get; set; }
        public ValidationService ValidationService { get; set; }
        public DocumentService DocumentService { get; set; }

        public bool EnableUTMCorordinate { get; set; }
        /// <summary>
        /// The grritter configuration set the error message on save report for the report dies not pass validation.
        /// </summary>
        public string ErrorOnReportFacilitySaveText { get; set; }

        #endregion

        #region Overrides

        /// <summary>
        /// Runs the base setup first, then fails fast if ReportService is null or the save error
        /// text is empty, so that later actions never reach these with no value.
        /// </summary>
        public override void Init()
        {
            base.Init();

#region argument checks

            ArgumentValidationUtility.ThrowOnNull(ReportService, "ReportService");
            ArgumentValidationUtility.ThrowOnEmpty(ErrorOnReportFacilitySaveText, "ErrorOnReportFacilitySaveText");

#endregion
        }

        /// <summary>
        /// Before every action in this controller, the configured error text is stored in TempData
        /// under "GlobalErrorMessage", so it is available to whatever view or redirect target reads
        /// it.
        /// </summary>
        protected override void OnActionExecuting(ActionExecutingContext filterContext)
        {
            base.OnActionExecuting(filterContext);

            TempData["GlobalErrorMessage"] = ErrorOnReportFacilitySaveText;
        }

        #endregion


        [Authorize]
        public ActionResult Submissions()
        {
            return View();
        }

        /// <summary>
        /// Loads the ticked submitted reports through ReportService and always returns to the
        /// agency home page, with a summary message.
        /// </summary>
        [Authorize ]
        [HttpPost]
        public ActionResult Submissions(List<int> SelectedReports)
        {
            var  successCount = 0;
            try
            {
                bool partialFail;

                successCount = ReportService.LoadSubmittedReports(SelectedReports, out partialFail);

                // The message is singular only for exactly one report: 1 gives "Loaded 1 report.",
                // while 0 or 3 give "Loaded 0 reports." or "Loaded 3 reports.". A partial failure
                // appends a note and also flags the message as an error.
                string message = "Loaded 1 report.";
                if (successCount != 1)
                {
                    message = "Loaded " + successCount + " reports.";
                }
                if (partialFail == true)
                {
                    message += " Not all reports were loaded.";
                }

                TempData["GlobalMessage"] = new SimpleMessage(message, partialFail);
            }
            catch (Exception e)
            {
                Log.Error("Forgot", e);
                TempData["GlobalMessage"] = new SimpleMessage("Error while saving data. Please see logs for details.", true);
            }

            return RedirectToAction("Home", "Agency");
        }

        [Authorize]
        public JsonResult GetSubmittedReports()
        {
            ListView<SubmittedReports> listView = new ListView<SubmittedReports>();

            listView.List = ReportService.GetSubmittedReports();

            return Json(listView, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Builds the total emissions view. The report data depends on type and reportId, while the
        /// year and facility name come from the shared facility view model, whose report Number is
        /// shown as the report year.
        /// </summary>
        [Authorize]
        public ActionResult TotalEmissionsReport(EmissionsReportType type, int reportId, int facilityId)
        {
            EmissionReportView model = new EmissionReportView();
            model.ReportData = ReportService.GetTotalEmissionsReport(type, reportId);
            var facView = GetFacilityReportViewModel(reportId, facilityId);
            model.ReportYear = facView.Report.Number.ToString();
            model.FacilityName = facView.Facility.FacName;

            return View(model);
        }

        /// <summary>
        /// Streams the stored submission document. The signed copy is sent when both SubmissionCor
        /// and its SignedContent are present; otherwise the unsigned content is sent, with the
        /// stored content type and file name.
        /// </summary>
        [Authorize]
        public ActionResult GetPdf(int Id)
        {
            var vm = this.DocumentService.View(Id);

            return this.File(vm.SubmissionCor != null && vm.SubmissionCor.SignedContent != null ?
                vm.SubmissionCor.SignedContent : vm.UnsignedContent, vm.ContenType, vm.Name);
        }
        
        //Marks a report as complete
        [Authorize]
        [AppFacilityRoleValidation(AppUserRoleType.AgencyEditor, AppUserRoleType.AgencyAcceptor)]
        public ActionResult ReviewComplete(int reportId, int facilityId, bool promote)
        {
            // Completion is refused unless validation returns no messages, and then unless
            // CompleteReview reports success. Both failures are thrown as exceptions, so their
            // text reaches the user through e.Message in the catch.
            try
            {
                var report = ReportService.GetCompleteReport(facilityId, reportId);
                var messages = ValidationService.ValidateReport(report, new object[] { facilityId, reportId });
                if (messages.Count > 0)
                    throw new Exception("The report did not pass validation, and cannot be set as Complete. Please run Validate Report for validation details.");

                if (ReportService.CompleteReview(reportId, promote) == false)
                    throw new Exception("Complete Report unsucessful.");
                
                TempData["GlobalMessage"] = new SimpleMessage("Report Completed.");
                // On success the user lands on the facility home; on any failure, the user returns
                // to the facility report page to see the error.
                return RedirectToAction("Home", "Facility", new RouteValueDictionary() { { "Id", reportId }, { "facilityId", facilityId } });
            }
            catch (Exception e)
            {
                Log.Error("Review Complete", e);
                TempData["GlobalMessage"] = new SimpleMessage(e.Message, true);
                return RedirectToAction("Report", "Facility", new RouteValueDictionary() { { "Id", reportId }, { "facilityId", facilityId } });
            }
        }

        [Authorize]
        [AppFacilityRoleValidation(AppUserRoleType.AgencyEditor, AppUserRoleType.AgencyAdmin, AppUserRoleType.FacilityAdmin, AppUserRoleType.FacilityEditor)]
        public ActionResult Start(int reportId, int facilityId)
        {
            try
            {
                // A false result is turned into an exception so that it shares the logging and
                // message path with thrown errors.
                if (ReportService.StartReport(reportId) == false)
                    throw new Exception("Start Report unsucessful.");
            }
            catch (Exception e)
            {
                Log.Error("Start Report unsuccessful", e);
                TempData["GlobalMessage"] = new SimpleMessage("Error while saving data. Please see logs for details.", true);
            }
            // The redirect happens whether or not starting succeeded: agency users go to the
            // facility home and all other users go to the facility report page.
            if (SessionUtility.CurrentUser.IsAgencyUser())
                return RedirectToAction("Home", "Facility", new RouteValueDictionary() { { "Id", reportId }, { "facilityId", facilityId } });
            else
                return RedirectToAction("Report", "Facility", new RouteValueDictionary() { { "Id", reportId }, { "facilityId", facilityId } });
        }

        //Marks a complete report as under review
        [Authorize]
        [AppFacilityRoleValidation(AppUserRoleType.AgencyEditor)]
        public ActionResult ResetToUnderReview(int reportId, int facilityId)
        {
            try
            {
                // Clears CompleteDate on the stored report and saves it back, which returns a
                // completed report to under review. Errors are logged, and the user still returns
                // to the report page.
                var report = ReportService.GetAgencyReport(facilityId, reportId);
                report.CompleteDate = null;
                ReportService.SaveAgencyReport(report);
            }
            catch (Exception e)
            {
                Log.Error("Forgot", e);
                TempData["GlobalMessage"] = new SimpleMessage("Error while saving data. Please see logs for details.", true);
            }

            return RedirectToAction("Report", "Facility", new RouteValueDictionary() { { "Id", reportId }, { "facilityId", facilityId } });
        }

        /// <summary>
        /// Shows the repudiation form using the same facility view model as the other report pages,
        /// with the current user attached.
        /// </summary>
        [Authorize]
        public ActionResult Repudiate(int Id, int reportId, int facilityId)
        {
            var vm = GetFacilityReportViewModel(reportId, facilityId);
            vm.User = AppUser;
            return View(vm);
        }


        [Authorize]
        [HttpPost]
        public ActionResult Repudiate(int Id, int reportId, int facilityId, string RequestReason)
        {
            // A reason is required; a blank or whitespace-only reason adds a model error and
            // re-renders the form.
            if (!string.IsNullOrWhiteSpace(RequestReason))
            {
                // The audit entry is written before the status change and save are tried, so it is
                // recorded even if they fail.
                UserService.Audit(new AppEventModel(EventType.Audit, AppUser.User.Email, "Submit Report Repudiation Request", Request.UserHostAddress));
                var request = new RepudiateRequestModel();
                request.RequestReason = RequestReason;
                request.SubmissionId = Id;
                request.RequestByUserId = AppUser.User.Id;
                request.RequestDate = DateTime.Now;
                request.Report = ReportService.GetAgencyReport(facilityId, reportId);
                try
                {
                    // Agency users repudiate the submission directly, while other users only mark
                    // it as RepudiationRequested. In both cases the request record is then saved.
                    if (SessionUtility.CurrentUser.IsAgencyUser())
                    {
                        DocumentService.SetStatus(Id, SubmissionDocumentStatus.Repudiated);
                    }
                    else
                    {
                        DocumentService.SetStatus(Id, SubmissionDocumentStatus.RepudiationRequested);
                    }

                    DocumentService.SaveRepudiateRequest(request);
                    TempData["GlobalMessage"] = new SimpleMessage("Repudiation request submitted.");
                    return RedirectToAction("History", "Report", new RouteValueDictionary() { { "Id", reportId }, { "facilityId", facilityId } });
                }
                catch (Exception e)
                {
                    Log.Error("Forgot", e);
                    TempData["GlobalMessage"] = new SimpleMessage("Error while saving data. Please see logs for details.", true);
                }
            }
            else
            {
                ViewData.ModelState.AddModelError("RequestReason", "This field is required.");
            }
            
            // Reached on a missing reason or a save failure. The view model is rebuilt from
            // storage rather than taken from the posted values.
            var vm = GetFacilityReportViewModel(reportId, facilityId);
            vm.User = AppUser;
            return View(vm);
        }

        [Authorize]
        [AppFacilityRoleValidation(AppUserRoleType.Agency)]
        [HttpPost]
        public JsonResult AgencyRepudiate(int Id)
        {
            object result;
            try
            {
                // The service receives the current user along with the submission Id. The JSON
                // reply echoes Id with an Error flag so the caller can match the reply to its row.
                DocumentService.RepudiateSubmissionByAgency(Id, SessionUtility.CurrentUser);
                result = new { Id = Id, Message = "Submission Repudiated.", Error = false };
            }
            catch (Exception e)
            {
                Log.Error("Forgot", e);
                result = new { Id = Id, Message = "Error while saving data. Please see logs for details.", Error = true };
            }

            return Json(result, JsonRequestBehavior.AllowGet);
        }

        [Authorize]
        public ActionResult Amendment(int Id, int facilityId)
        {
            var vm = GetFacilityReportViewModel(Id, facilityId);
            vm.User = AppUser;
            return View(vm);
        }

        [HttpPost]
        [Authorize]
        public ActionResult Amendment(int Id, int facilityId, string RequestReason)
        {
            // The request is built before the reason is checked, but it is saved only when the
            // reason is non-blank. A blank reason adds a model error instead.
            var request = new AmendmentRequestModel();
            request.RequestReason = RequestReason;
            request.ReportId = Id;
            request.RequestByUserId = AppUser.User.Id;
            request.RequestDate = DateTime.Now;
            if (!string.IsNullOrWhiteSpace(RequestReason))
            {
                // Audited before the save is tried, so a failed save still leaves an audit entry.
                UserService.Audit(new AppEventModel(EventType.Audit, AppUser.User.Email, "Submit Report Amendment Request", Request.UserHostAddress));
                try
                {
                    ReportService.SaveAmendmentRequest(request);
                    TempData["GlobalMessage"] = new SimpleMessage("Report amendment request submitted.");
                    return RedirectToAction("Report", "Facility", new RouteValueDictionary() { { "Id", Id }, { "facilityId", facilityId } });
                }
                catch (Exception e)
                {
                    Log.Error("Forgot", e);
                    TempData["GlobalMessage"] = new SimpleMessage("Error while saving data. Please see logs for details.", true);
                }
            }
            else
            {
                ViewData.ModelState.AddModelError("RequestReason", "This field is required.");
            }
            var vm = GetFacilityReportViewModel(Id, facilityId);
            vm.User = AppUser;
            return View(vm);
        }

        [Authorize]
        public ActionResult History(int Id, int facilityId)
        {
            var vm = GetFacilityReportViewModel(Id, facilityId);
            vm.User = AppUser;
            return View(vm);
        }

        [Authorize]
        [HttpGet]
        public JsonResult GetSubmissionDocumentHistory(int id)
        {
            ListView<SubmissionDocumentModel> listView = new ListView<SubmissionDocumentModel>();

            listView.List = DocumentService.GetSubmissionDocumentHistory(id);

            return Json(listView, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// facilityId defaults to 0 when the query string does not supply it, and that value goes
        /// straight to GetReportList.
        /// </summary>
        [HttpGet]
        [Authorize]
        public JsonResult GetFacilityReports(int facilityId = 0)
        {
            ListView<AgencyReport> listView = new ListView<AgencyReport>();

            listView.List = FacilityService.FacilityData.GetReportList(facilityId);

            return Json(listView, JsonRequestBehavior.AllowGet);
        }

        
        [HttpGet]
        [Authorize]
        public JsonResult GetFacilityAgencyReports(int id)
        {
            ListView<AgencyReport> listView = new ListView<AgencyReport>();

            listView.List = FacilityService.FacilityData.GetAgencyReportList(id);

            return Json(listView, JsonRequestBehavior.AllowGet);
        }

        [Authorize]
        public ActionResult Facility(int Id, int facilityId)
        {
            var vm = GetFacilityReportViewModel(Id, facilityId);
            vm.User = AppUser;
            vm.Fields = PageService.GetPageFields("/Facility");

            return View(vm);
        }

        [Authorize]
        [AppFacilityRoleValidation(AppUserRoleType.AgencyAdmin, AppUserRoleType.AgencyEditor, AppUserRoleType.FacilityAdmin, AppUserRoleType.FacilityEditor)]
        public ActionResult ManageFacility(int Id, int facilityId)
        {
            var vm = GetFacilityReportViewModel(Id, facilityId);
            vm.User = AppUser;
            vm.Fields = PageService.GetPageFields("/Facility");

            // Any contact with no contact methods gets one empty PublicFacilityContactMethod, so
            // the edit form has at least one method row to render for each contact.
            foreach (var contact in vm.Facility.Contacts)
            {
                if (contact.Contacts.Count == 0)
                {
                    contact.Contacts = new List<FacilityContactMethodModel>(){new PublicFacilityContactMethod()};
                }
            }
            return View(vm);
        }

        [HttpPost]
        [Authorize]
        [AppFacilityRoleValidation(AppUserRoleType.AgencyEditor, AppUserRoleType.FacilityEditor)]
        public ActionResult ManageFacility(int id, int facilityId, FacilityView model, FormCollection args)
        {
            ActionResult result = null;            

            // The posted facility is rebound as the concrete type for the user's kind: agency
            // users bind AgencyFacilityModel, and others bind PublicFacilityModel, both under the
            // "Facility" prefix.
            if (SessionUtility.CurrentUser.IsAgencyUser())
                TryUpdateModel(model.Facility as AgencyFacilityModel, "Facility");
             else
                TryUpdateModel(model.Facility as PublicFacilityModel, "Facility");

                // Contact Infromation update.
            model.Facility.Contacts = new List<FacilityContact>();
            // Contacts are rebuilt from the three separately posted contacts in a fixed order:
            // emission, then permit, then compliance. This replaces whatever list was bound.
            model.Facility.Contacts.Add(model.EmissionContact);
            model.Facility.Contacts.Add(model.PermitContact);
            model.Facility.Contacts.Add(model.ComplianceContact);

            // When validation fails, the configured ErrorOnReportFacilitySaveText is shown. When
            // the save throws, a generic message is shown instead.
            if (Validator.Validate(model, ModelState))
            {
                UserService.Audit(new AppEventModel(EventType.Audit, AppUser.User.Email, "Save Facility Emission Report", Request.UserHostAddress));
                try
                {
                    FacilityService.SaveFacility(model.Facility, model.Facility.SiteAddress, model.Facility.MailAddress, model.CustomFields);
                    TempData["GlobalMessage"] = new SimpleMessage("The facility was successfully updated.");
                    result = RedirectToAction("Report", "Facility", new { id = id, facilityId = facilityId });
                }
                catch (Exception e)
                {
                    Log.Error("Forgot", e);
                    TempData["GlobalMessage"] = new SimpleMessage("Error while saving data. Please see logs for details.", true);
                }
            }
            else
            {
                TempData["GlobalMessage"] = new SimpleMessage(this.ErrorOnReportFacilitySaveText, true);
            }

            // result stays null unless the save succeeded. The view is then re-rendered with the
            // posted model after the user and the facility page fields are restored, since these
            // are not posted back.
            if (result == null)
            {
                model.User = AppUser;
                model.Fields = PageService.GetPageFields("/Facility");

                result = View(model);
            }

            return result;
        }


         #region Utility Methods
        /// <summary>
        /// SetSelectedFacility runs before anything is loaded. The facility is found through the
        /// report, and custom fields are keyed by that facility's Id and the report's Number.
        /// </summary>
        private FacilityView GetFacilityReportViewModel(int reportId, int facilityId)
        {
            SetSelectedFacility(facilityId);

            var result = new FacilityView();
            result.Facility = FacilityService.GetFacilityByReport(reportId);
            result.Report = ReportService.GetAgencyReport(facilityId, reportId);
            result.CustomFields = GetCustomFields(result.Facility.Id, result.Report.Number, CustomFieldEntityType.Facility);

            return result;
        }

        #endregion


        [Authorize]
        public ActionResult Generate()
        {
            return View();
        }

        
        [Authorize]
        [HttpPost]
        [AppRoleValidation(AppUserRoleType.AgencyAdmin, AppUserRoleType.AgencyEditor)]
        public ActionResult Generate(string selectedFacilities, bool repPublished, int repReportingYear, DateTime repDueDate)
        {
            // The reporting period spans the whole calendar year of repReportingYear, from its
            // first to its last day. Times are left at midnight.
            DateTime startDate = new DateTime(repReportingYear, 1, 1);
            DateTime endDate = new DateTime(repReportingYear, 12, 31);

            int newEmissionReports = ReportService.GenerateEmissionsReports(selectedFacilities, repPublished, repReportingYear, repDueDate, startDate, endDate);
            // The "s" is added to "Emission" rather than "Report": 1 gives "Added 1 new Emission
            // Reports" and 3 gives "Added 3 new Emissions Reports".
            TempData["GlobalMessage"] = new SimpleMessage(string.Format("Added {0} new Emission" +
                (newEmissionReports == 1 ? "" : "s") + " Reports", newEmissionReports), false);
            // The facility selection kept in session is cleared once the reports have been
            // generated.
            Session["SelectedFacilities"] = null;
            return RedirectToAction("Home", "Agency");
        }

        [Authorize]
        public ActionResult Add(int agencyFacilityId)
        {
            return View();
        }
        [HttpPost, Authorize]
        public ActionResult Add(int agencyFacilityId, bool repPublished, int repReportingYear, DateTime repDueDate)
        {
            DateTime startDate = new DateTime(repReportingYear, 1, 1);
            DateTime endDate = new DateTime(repReportingYear, 12, 31);

            // Uses the same bulk generation call as Generate, passing the single facility id as a
            // string. Afterwards it redirects to that facility's home.
            int newEmissionReports = ReportService.GenerateEmissionsReports(agencyFacilityId.ToString(), repPublished, repReportingYear, repDueDate, startDate, endDate);
            TempData["GlobalMessage"] = new SimpleMessage(string.Format("Added {0} new Emission" +
                (newEmissionReports == 1 ? "" : "s") + " Reports", newEmissionReports), false);
            Session["SelectedFacilities"] = null;

            return RedirectToAction("Home", "Facility", new
            {
                id = agencyFacilityId
            });
        }

        [Authorize]
        [AppRoleValidation(AppUserRoleType.AgencyAdmin, AppUserRoleType.AgencyEditor)]
        public ActionResult Edit(int agencyFacilityId, int reportId)
        {
            var report = ReportService.GetAgencyReport(agencyFacilityId, reportId);

            return View(report);
        }

        [Authorize]
        [HttpPost]
        [AppRoleValidation(AppUserRoleType.AgencyAdmin, AppUserRoleType.AgencyEditor)]
        public ActionResult Edit(AgencyReport model, int agencyFacilityId, int reportId)
        {
            // On a save error the posted model is shown again in the edit view. On success the
            // user goes to the facility home for this report.
            try
            {
                ReportService.SaveAgencyReport(model);
            }
            catch (Exception e)
            {
                Log.Error("Forgot", e);
                TempData["GlobalMessage"] = new SimpleMessage("Error while saving data. Please see logs for details.", true);
                return View(model);
            }

            return RedirectToAction("Home", "Facility", new
            {
                facilityId = agencyFacilityId,
                id = reportId
            });
        }
    }
}
