/*
 * Runs a report submission workflow in which the user generates a document, reads the agreement,
 * answers a security question and then signs. Start and Auth refuse users with no stored security
 * answers. Make stores the new document id in session under "LastDocumentId" plus the report id,
 * and Auth stores the question it asked under "AuthQuestion" plus the report id. Sign reads both
 * values back, so Make and Auth must run in the same session before Sign. Sign then checks the
 * password and answer, signs the document and shows the End view, and View serves the signed
 * content.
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
using Eltatra.Validation.Attribute;

namespace Eltatra.Controllers
{
    /// <summary>
    /// The public properties are assigned from outside the controller, and Init throws if
    /// DocumentService, AgreementQuestions or either error message is missing;
    /// AdditionalLegalTextMessage is not checked.
    /// </summary>
    [HandleError]
    public class DocumentController : BaseController
    {
        public DocumentService DocumentService { get; set; }
        public DocumentController()
        {
        }

        /// <summary>
        /// These statements are shown on the Agree page and are also written into each signed
        /// document as numbered "Agreement #n" entries.
        /// </summary>
        public List<string> AgreementQuestions { get; set; }
        public string AgreementQuestionsErrorMessage { get; set; }
        public string DocumentSignErrorMessage { get; set; }
        public string AdditionalLegalTextMessage { get; set; }

        public override void Init()
        {
            base.Init();
            ArgumentValidationUtility.ThrowOnNull(DocumentService, "DocumentService");
            ArgumentValidationUtility.ThrowOnEmpty(AgreementQuestions, "DocumentService");
            ArgumentValidationUtility.ThrowOnNull(AgreementQuestionsErrorMessage, "AgreementQuestionsErrorMessage");
            ArgumentValidationUtility.ThrowOnNull(DocumentSignErrorMessage, "DocumentSignErrorMessage");
        }

        [Authorize]
        [AppFacilityRoleValidation(AppUserRoleType.FacilitySubmitter)]
        public ActionResult Start(int facilityId, int reportId)
        {
            // With no stored security answers the user could not pass Auth, so they are sent to
            // their profile to add one before the audit entry is written.
            if (AppUser.User.ContactSecAnswers.Count < 1)
            {
                TempData["GlobalMessage"] = new SimpleMessage(AgreementQuestionsErrorMessage, true);
                return RedirectToAction("Profile", "User");
            }
            // The audit entry records the user's email and client address, and it is written only
            // after the security-answer check has passed.
            this.DocumentService.Audit(new AppEventModel(EventType.Audit, AppUser.User.Email, "Report Submission Initiated.", Request.UserHostAddress));

            SetSelectedFacility(facilityId);
            var facility = this.DocumentService.ReportService.GetReportFacility(facilityId, reportId);
            return View(facility);
        }

        [Authorize]
        public ActionResult Make(int facilityId, int reportId, bool print = false)
        {
            try
            {
                SetSelectedFacility(facilityId);
                var document = DocumentService.Make(facilityId, reportId, AppUser.User);
                // The key includes the report id so that documents for different reports in one
                // session do not overwrite each other; for report 42 the key is
                // "LastDocumentId42", which Sign reads back.
                SessionUtility.SetSessionVar("LastDocumentId" + reportId, document.Id);
                // Only the unsigned content is returned here, and signing happens later in Sign
                // against the stored id.
                return File(document.UnsignedContent, document.ContenType, document.Name);
            }
            catch (Exception ex)
            {
                Log.Error("Error while generating report PDF", ex);
                TempData["GlobalMessage"] = new SimpleMessage("The Emissions Inventory Report cannot be generated due to data quality issues. Please click the Validate Report button to view current data quality issues.", true);
                // The print flag only picks where the user lands after a failure: the facility
                // report page when printing, otherwise back to Start.
                if(print) {
                    return RedirectToAction("Report", "Facility", new { Id = reportId, facilityId = facilityId });
                }
                else
                {
                    return RedirectToAction("Start", new { facilityId = facilityId, reportId = reportId });
                }
            }
        }

        [Authorize]
        [AppFacilityRoleValidation(AppUserRoleType.FacilitySubmitter)]
        public ActionResult Agree(int facilityId, int reportId)
        {
            SetSelectedFacility(facilityId);
            var facility = this.DocumentService.ReportService.GetReportFacility(facilityId, reportId);

            AgreementView model = new AgreementView()
                                  { Facility = facility, AgreementQuestions = AgreementQuestions, AdditionalLegalText = AdditionalLegalTextMessage };
            return View(model);
        }

        [Authorize]
        [AppFacilityRoleValidation(AppUserRoleType.FacilitySubmitter)]
        public ActionResult Auth(int facilityId, int reportId)
        {
            // Besides redirecting users without answers, this guard guarantees at least one
            // question below, which keeps Random.Next(0, Count) valid; with 3 answers it yields
            // index 0, 1 or 2.
            if (AppUser.User.ContactSecAnswers.Count < 1)
            {
                TempData["GlobalMessage"] = new SimpleMessage(AgreementQuestionsErrorMessage, true);
                return RedirectToAction("Profile", "User");
            }
            try
            {
                var questions = AppUser.User.ContactSecAnswers;
                SetSelectedFacility(facilityId);
                var facility = this.DocumentService.ReportService.GetReportFacility(facilityId, reportId);

                SubmissionRequestAuthView model = new SubmissionRequestAuthView()
                                                  {
                                                      Facility = facility,
                                                      Question = questions[new Random().Next(0, questions.Count)].Question,
                                                      User = AppUser,
                                                      FacilityId = facilityId,
                                                      ReportId = facility.Report.Id
                                                  };
                // Sign checks the answer against this stored question, not against a value posted
                // by the form, so the question shown and the question checked stay the same.
                SessionUtility.SetSessionVar("AuthQuestion" + model.ReportId, model.Question);

                return View("Auth", model);
            }
            catch (Exception ex)
            {
                Log.Error("Error while generating report PDF", ex);
                TempData["GlobalMessage"] = new SimpleMessage("Error while generating document. Please see logs for details", true);
                return RedirectToAction("Start", new { facilityId = facilityId, reportId = reportId });
            }
        }

        [Authorize]
        [AppFacilityRoleValidation(AppUserRoleType.FacilitySubmitter)]
        public ActionResult Sign(SubmissionRequestAuthView model)
        {
            SetSelectedFacility(model.FacilityId);

            UserModel user = null;

            // A value below 1 is treated as no document having been generated in this session for
            // the report.
            int documentId = SessionUtility.Get<int>("LastDocumentId" + model.ReportId);

            if (documentId < 1)
            {
                Log.Error("Document not generated");
                TempData["GlobalMessage"] = new SimpleMessage("Please generate document first", true);
                return RedirectToAction("Start", new { facilityId = model.FacilityId, reportId = model.ReportId });
            }

            // Passing the password and answer checks is not enough; the account must also be
            // marked as electronically verified.
            if(!AppUser.User.IsElectronicSigVerified)
            {
                Log.Error("User not electronic sig verified");
                TempData["GlobalMessage"] = new SimpleMessage(AgreementQuestionsErrorMessage, true);
                return RedirectToAction("Start", new { facilityId = model.FacilityId, reportId = model.ReportId });
            }

            try
            {
                var auth = new SimpleAuthModel();
                auth.EmailAddress = AppUser.User.Email;
                auth.Password = model.Password;

                // This checks the password again against the signed-in user's own email. A locked
                // account is rethrown so it is not turned into a redirect, and any other failure
                // sends the user back to Auth.
                user = UserService.AuthUser(auth);
            }
            catch (AccountLockedException ex)
            {
                throw ex;
            }
            catch (Exception ex)
            {
                Log.Error("Error authenticating for submission", ex);
                TempData["GlobalMessage"] = new SimpleMessage(DocumentSignErrorMessage, true);
                return RedirectToAction("Auth", new { facilityId = model.FacilityId, reportId = model.ReportId });
            }

            try
            {
                // A false result is raised as an exception so that it takes the same logging and
                // redirect path as a failure inside the validation call.
                if (!UserService.ValidateUserSecurityQuestionAnswer(user, SessionUtility.Get<string>("AuthQuestion" + model.ReportId), model.Answer))
                    throw new ApplicationException("Invalid answer");
            }
            catch (AccountLockedException ex)
            {
                throw ex;
            }
            catch (Exception ex)
            {
                Log.Error("Error while compring question to answer", ex);
                TempData["GlobalMessage"] = new SimpleMessage(DocumentSignErrorMessage, true);
                return RedirectToAction("Auth", new { facilityId = model.FacilityId, reportId = model.ReportId });
            }

            SubmissionDocumentModel document = null;
            try
            {
                // These entries are handed to DocumentService.Sign with the document.
                // Dictionary.Add throws on a duplicate key, and the fixed keys and numbered
                // agreement keys never collide; with 3 statements the keys run "Agreement #1" to
                // "Agreement #3".
                var extraInfo = new Dictionary<string, string>();
                extraInfo.Add("Signed By", AppUser.User.FullName);
                extraInfo.Add("Organization", AppUser.User.Org);
                extraInfo.Add("URL", Request.Url.AbsoluteUri);
                extraInfo.Add("Agent", Request.UserAgent);
                extraInfo.Add("IP", Request.UserHostAddress);
                // This is the server's local time, formatted with the current culture.
                extraInfo.Add("Time", DateTime.Now.ToString());
                for (var i = 0; i < AgreementQuestions.Count; i++)
                {
                    extraInfo.Add(String.Format("Agreement #{0}", i + 1), AgreementQuestions[i]);
                }
                // The returned document supplies SignedOn, Number and Id for the confirmation view
                // below.
                document = DocumentService.Sign(documentId, AppUser.User, extraInfo);
            }
            catch (Exception ex)
            {
                Log.Error("Error while signing report PDF", ex);
                TempData["GlobalMessage"] = new SimpleMessage("Error while signing document. Please see logs for details", true);
                return RedirectToAction("Auth", new { facilityId = model.FacilityId, reportId = model.ReportId });
            }

            // The facility is loaded after signing so that the End view shows the report data as
            // it now stands.
            var facility = this.DocumentService.ReportService.GetReportFacility(model.FacilityId, model.ReportId);

            SubmissionRequestAuthView viewmodel = new SubmissionRequestAuthView()
                                                  {
                                                      Facility = facility,
                                                      User = AppUser,
                                                      FacilityId = model.FacilityId,
                                                      ReportId = facility.Report.Id,
                                                      SignedOn = document.SignedOn,
                                                      ConfirmNumber = document.Number,
                                                      SignedDocumentId = document.Id
                                                  };

            // The confirmation number shown here is the signed document's Number.
            return View("End", viewmodel);
        }

        [Authorize]
        [AppFacilityRoleValidation(AppUserRoleType.AgencySubmitter, AppUserRoleType.FacilityAdmin, AppUserRoleType.FacilityEditor)]
        public ActionResult View(int documentId)
        {
            // Unlike the submission steps, this action is open to agency submitters and to
            // facility admins and editors, and it returns the signed content rather than the
            // unsigned one.
            var document = DocumentService.View(documentId);

            return File(document.SubmissionCor.SignedContent, document.ContenType, document.Name);
        }
    }
}
