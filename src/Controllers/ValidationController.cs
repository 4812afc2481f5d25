/*
 * Drives report validation for facility users in the submitter, admin or editor roles. Report
 * checks electronic-signature prerequisites when submission is requested, resets the report's
 * ready flag for non-agency users and renders the validation page. ValidateReport runs the
 * validation service, writes every error to a CSV in the server temp folder and returns only the
 * first error as JSON. GetValidationReportDocument serves that CSV, rebuilding the same file name
 * from the report number and the selected facility's identifier, so ValidateReport must have run
 * first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.Mvc;
using System.Web.Routing;
using Eltatra.Validation.Spring;
using Eltatra.ViewModels;
using Eltatra.Service;
using Eltatra.Models;
using Eltatra.Utility;
using System.IO;
using Eltatra.Validation.Attribute;

namespace Eltatra.Controllers
{
    [HandleError]
    public class ValidationController : BaseController
    {
        public ValidationService ValidationService { get; set; }
        public ReportService ReportService { get; set; }
        public override void Init()
        {
            base.Init();
            // Stops at initialization if either injected service is missing, instead of a null
            // reference inside an action.
            ArgumentValidationUtility.ThrowOnNull(ValidationService, "ValidationService");
            ArgumentValidationUtility.ThrowOnNull(ReportService, "ReportService");
        }

        #region Actions

        [Authorize]
        [AppFacilityRoleValidation(AppUserRoleType.FacilitySubmitter, AppUserRoleType.FacilityAdmin, AppUserRoleType.FacilityEditor)]
        public ActionResult Report(int facilityId, int reportId, int submitOnSuccess = 0, int downloadOnSuccess = 0)
        {
            // Submission needs both a verified electronic subscriber agreement and five unique
            // challenge questions; either gap sends the user back to the facility's report page
            // with a message, before the ready flag is touched.
            if(submitOnSuccess == 1) {
                if(!AppUser.User.IsElectronicSigVerified) {
                    TempData["GlobalMessage"]=new SimpleMessage("You must have a verified Electronic Subscriber Agreement to Submit a Report.",false);
                    return RedirectToAction("Report", "Facility", new RouteValueDictionary { { "Id", reportId }, { "facilityId", facilityId } });
                }
                if(!AppUser.User.HasFiveUniqueQuestionsAndAnswers()) {
                    TempData["GlobalMessage"]=new SimpleMessage("You have not yet configured your Electronic Signature Challenge Questions required for electronic submission. Please update your user profile under My Profile, and try again.",false);
                    return RedirectToAction("Report", "Facility", new RouteValueDictionary { { "Id", reportId }, { "facilityId", facilityId } });
                }
            }

            if(!SessionUtility.CurrentUser.IsAgencyUser()) {
            //no need to update unless this user is a facility user
                ReportService.SetReportReadyIndicator(reportId, 0); //reset report ready indicator when visiting this page
            }
            // The submit and download flags reach the view unchanged, together with the report
            // loaded for this facility.
            return View(new ValidationQueryView { FacilityId = facilityId, ReportId = reportId, User = AppUser, SubmitOnSuccess = submitOnSuccess, DownloadOnSuccess = downloadOnSuccess, Report = UserService.FacilityData.GetReport(facilityId, reportId) });
        }

        [Authorize]
        [AppFacilityRoleValidation(AppUserRoleType.FacilitySubmitter, AppUserRoleType.FacilityAdmin, AppUserRoleType.FacilityEditor)]
        [HttpGet]
        public JsonResult SetReportReady(int reportId, int facilityId, int isReady)
        {
            //no need to update unless this user is a facility user
            if(!SessionUtility.CurrentUser.IsAgencyUser()) {
                // The caller's isReady value is stored and echoed back; agency users get 0 and
                // nothing is written.
                ReportService.SetReportReadyIndicator(reportId, isReady);
                return Json(isReady, JsonRequestBehavior.AllowGet);
            }
            return Json(0, JsonRequestBehavior.AllowGet);
        }

        [Authorize]
        [AppFacilityRoleValidation(AppUserRoleType.FacilitySubmitter, AppUserRoleType.FacilityAdmin, AppUserRoleType.FacilityEditor)]
        [HttpGet]
        public JsonResult ValidateReport(int facilityId, int reportId) 
        {
            ListView<RuleError> errors = null;
            // The report is fetched outside the try block, so an exception here is not turned into
            // the JSON error message; its Number names the CSV.
            AgencyReport rpt = ReportService.GetAgencyReport(facilityId, reportId);
            try {
                // Any exception from loading or validating the complete report yields a ListView
                // with HasError set and a generic message in place of the errors.
                errors = ValidationService.ValidateReport(ReportService.GetCompleteReport(facilityId, reportId), facilityId, reportId);
                if(errors.Count >    0) {
                    //generate csv for validation errors
                    var sb = new StringBuilder();
                    // A header row, then one Error/Context line per rule error, e.g. 3 errors give
                    // 4 lines.
                    sb.AppendLine(CsvUtility.CreateLine("Error", "Context"));
                    for(int i = 0; i < errors.Count; i++) {
                        sb.AppendLine(CsvUtility.CreateLine(errors.List[i].Message, errors.List[i].Context));
                    }
                    // Report number, facility identifier and a fixed suffix are joined with
                    // underscores, e.g. report 12 at facility AB1 gives
                    // 12_AB1_Validation_Error_List.csv; WriteAllText overwrites any file left by
                    // an earlier run.
                    string path = Path.Combine(Path.GetTempPath(), string.Format("{0}_{1}_{2}", rpt.Number, AppUser.SelectedFacility.Facility.FacilityIdentifier, "Validation_Error_List.csv"));
                    System.IO.File.WriteAllText(path, sb.ToString());
                    //remove from error list if more than 1, since rest will be viewed in the csv
                    if(errors.List.Count > 1) {
                        // Keeps only the first error in the JSON reply, e.g. 5 errors leave 1.
                        errors.List.RemoveRange(1, errors.List.Count-1);
                    }
                }
            } catch(Exception ex) {
                Log.Error(ex.Message, ex);
                errors = new ListView<RuleError>() { HasError = true, Message = "Server error during validation, please contact administrator." };
            }
            return Json(errors, JsonRequestBehavior.AllowGet);
        }

        [Authorize]
        [AppFacilityRoleValidation(AppUserRoleType.FacilitySubmitter, AppUserRoleType.FacilityAdmin, AppUserRoleType.FacilityEditor)]
        public ActionResult GetValidationReportDocument(int facilityId, int reportId) 
        {
                // Serves the CSV from the temp folder under the name ValidateReport used; the path
                // is only derived here, so the file must already exist.
                AgencyReport rpt = ReportService.GetAgencyReport(facilityId, reportId);
                string fileName = string.Format("{0}_{1}_{2}", rpt.Number, AppUser.SelectedFacility.Facility.FacilityIdentifier, "Validation_Error_List.csv");
                string path = Path.Combine(Path.GetTempPath(), fileName);
                return File(path, "text/csv", fileName);
        }
        #endregion
    }
}
