/*
 * Serves the agency-side pages of the MVC site: a dashboard of report counts and news, the screens
 * for acting on pending repudiation and amendment requests, and the workflow for sending emissions
 * data to the EPA's EIS node. Pending requests are read through ReportService, while staging,
 * submission, submission history and downloads go through CersService. Staging tables are
 * populated first, then SubmitEpaData builds database, node endpoint and submission parameter
 * objects from configuration and form values and hands them to CersService.SubmitToEpa. Outcomes
 * reach the next rendered page through TempData["GlobalMessage"], and failures are logged and, for
 * submissions, written as audit events through UserService.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Mvc;
using Eltatra.EIS4Eltatra;
using Eltatra.Models;
using Eltatra.Service;
using Eltatra.ViewModels;
using Eltatra.Utility;
using Eltatra.Validation.Attribute;

namespace Eltatra.Controllers
{
    /// <summary>
    /// MVC's HandleError filter covers every action here, so exceptions that escape an action, such
    /// as the rethrow in GetSubmissions or the throw at the end of the POST ProcessRequest, are
    /// turned into the error view when custom errors are enabled.
    /// </summary>
    [HandleError]
    public class AgencyController : BaseController
    {
        /// <summary>
        /// These three services are public settable properties and must be assigned before any
        /// action runs, because the actions call them directly.
        /// </summary>
        public IReportService ReportService { get; set; }
        public PublicHomeService HomeService { get; set; }
        public CersService CersService { get; set; }

        /// <summary>
        /// Init checks only ReportService for null, so HomeService and CersService get no check at
        /// startup.
        /// </summary>
        public override void Init()
        {
            base.Init();
            ArgumentValidationUtility.ThrowOnNull(ReportService, "ReportService");
        }

        /// <summary>
        /// Home needs an authenticated user holding one of the five agency roles, including the
        /// read-only AgencyViewer.
        /// </summary>
        [Authorize]
        [AppRoleValidation(AppUserRoleType.AgencyAcceptor, AppUserRoleType.AgencyAdmin, AppUserRoleType.AgencyEditor,
            AppUserRoleType.AgencySubmitter, AppUserRoleType.AgencyViewer)]
        public ActionResult Home()
        {
            // The dashboard combines three counts from ReportService (submitted reports, pending
            // requests, pending repudiations) with the currently active news items.
            var homeView = new AgencyHomeView(ReportService.GetSubmittedReportsCount(),
                                              ReportService.GetPendingRequestsCount(),
                                              ReportService.GetPendingRepudiationsCount(),
                                              HomeService.NewsData.GetActiveList());
            SetSelectedAgencyFacility(0);
            return View(homeView);
        }

        /// <summary>
        /// ListOpenRequests is where the POST ProcessRequest redirects after it closes a request.
        /// </summary>
        public ActionResult ListOpenRequests()
        {
            return View();
        }

        [HttpGet]
        public ActionResult ProcessRequest(int id, string type)
        {
            // type is matched case-insensitively, so "Amendment" and "amendment" both load an
            // amendment request, and a null type throws at ToLower.
            switch (type.ToLower())
            {
                case "repudiation":
                    return View(new ProcessRequestViewModel<IRequestModel>() { Request = FacilityService.GetRepudiationRequest(id) });
                case "amendment":
                    return View(new ProcessRequestViewModel<IRequestModel>() { Request = FacilityService.GetAmendmentRequest(id) });
            }

            // Any other type value renders an empty model typed for repudiation requests, with no
            // request loaded.
            return View(new ProcessRequestViewModel<RepudiateRequestModel>());
        }

        /// <summary>
        /// Closing a request takes one of four roles, so AgencyViewer can load the GET form but
        /// cannot post it.
        /// </summary>
        [AppRoleValidation(AppUserRoleType.AgencyAcceptor, AppUserRoleType.AgencyAdmin, AppUserRoleType.AgencyEditor, AppUserRoleType.AgencySubmitter)]
        [HttpPost]
        public ActionResult ProcessRequest(int id, string type, string action, string comment)
        {
            var model = new ProcessRequestViewModel<IRequestModel>();

            // A blank or whitespace-only comment is rejected before any service call, so no
            // request is closed without a reason.
            if (String.IsNullOrWhiteSpace(comment))
            {
                ModelState.AddModelError("Comment", "Required");
            }

            if (ModelState.IsValid)
            {
                // Only an action equal to "allow", ignoring case, counts as allowing the request;
                // any other value, such as "deny" or an empty string, closes it as not allowed.
                var isAllow = (action.ToLower() == "allow");

                try
                {
                    switch (type.ToLower())
                    {
                        case "repudiation":
                            //Get the Request
                            model.Request = ReportService.GetRepudiationRequest(id);

                            //Close it where needed
                            ReportService.CloseRepudiation(model.Request as RepudiateRequestModel,
                                                           isAllow, comment);
                            break;
                        case "amendment":
                            model.Request = ReportService.GetAmendmentRequest(id);
                            ReportService.CloseAmendment(model.Request as AmendmentRequestModel,
                                                         isAllow, comment);
                            break;
                    }

                    //"Redirect" since we are so never coming back to this page once we processed a request.
                    return RedirectToAction("ListOpenRequests");
                }
                catch (Exception ex)
                {
                    // On failure the user stays on the form: control falls through to the reload
                    // below instead of redirecting.
                    TempData["GlobalMessage"] = new SimpleMessage("Error while saving data. Please see logs for details.", true);
                    Log.Error(ex);
                }
            }
            // This point is reached when the comment was missing or saving threw. The request is
            // loaded again so the form can show it with the error, and a type other than
            // repudiation or amendment falls through to the throw below.
            switch (type.ToLower())
            {
                case "repudiation":
                    return View(new ProcessRequestViewModel<IRequestModel>() { Request = FacilityService.GetRepudiationRequest(id) });
                case "amendment":
                    return View(new ProcessRequestViewModel<IRequestModel>() { Request = FacilityService.GetAmendmentRequest(id) });
            }
            throw new Exception("There has been an error");


        }

        [HttpGet]
        [AppRoleValidation(AppUserRoleType.AgencyAdmin, AppUserRoleType.AgencyEditor)]
        public ActionResult GetOpenRepudiations()
        {
            // The list is wrapped in a ListView and returned as JSON; AllowGet is needed because
            // MVC refuses JSON responses to GET requests by default.
            var viewModel = new ListView<RepudiateRequestModel>();

            viewModel.List = ReportService.GetPendingRepudiations();

            return Json(viewModel, JsonRequestBehavior.AllowGet);
        }

        [AppRoleValidation(AppUserRoleType.AgencyAdmin, AppUserRoleType.AgencyEditor)]
        [HttpGet]
        public ActionResult GetOpenAmendmentRequests()
        {
            // Works the same way as GetOpenRepudiations, but for pending amendment requests.
            var viewModel = new ListView<AmendmentRequestModel>();

            viewModel.List = ReportService.GetPendingAmendmentRequests();

            return Json(viewModel, JsonRequestBehavior.AllowGet);
        }

        [HttpGet]
        [AppRoleValidation(AppUserRoleType.AgencyAdmin, AppUserRoleType.AgencyEditor)]
        [Authorize]
        public ActionResult Administration()
        {
            return View();
        }

        [AppRoleValidation(AppUserRoleType.AgencyAdmin, AppUserRoleType.AgencyEditor)]
        [Authorize]
        public ActionResult EpaSubmissions()
        {
            //clear the selected facilities
            Session["SelectedFacilities"] = null;

            return View();
        }

        [AppRoleValidation(AppUserRoleType.AgencyAdmin, AppUserRoleType.AgencyEditor)]
        [Authorize]
        [HttpGet]
        public ActionResult PopulateStagingTables()
        {
            // Both dropdowns are filled from the same list of years that can be staged.
            var view = new PopulateStagingTablesView();

            var availableYears = ReportService.GetStageableReportingYears();
            // Reverses the year order before both dropdowns are built from it.
            availableYears.Reverse();

            view.FacilityInventoryYears = new SelectList(availableYears);
            view.PointEmissionsYears = new SelectList(availableYears);

            return View(view);
        }

        [AppRoleValidation(AppUserRoleType.AgencyAdmin, AppUserRoleType.AgencyEditor)]
        [Authorize]
        [HttpPost]
        public ActionResult PopulateStagingTables(PopulateStagingTablesView view)
        {
            // Every failure path ends here, including a negative count from the service, so the
            // user sees a general error and the exception is logged. The view is rendered again in
            // all cases, without a redirect.
            try
            {
                var result = 0;
                switch (view.EisCategory)
                {
                    case EISCategory.FacilityInventory:
                        result =
                            CersService.PopulateStagingTables(view.SelectedFacilities, view.UseMasterFacility,
                                                              view.SelectedFacilityInventoryYear,
                                                              SessionUtility.CurrentUser.Email, EISCategory.FacilityInventory);
                        break;
                    case EISCategory.PointSource:
                        // Point-source staging always passes false for the master-facility option
                        // and ignores the form value, and it uses the point-emissions year instead
                        // of the facility-inventory year.
                        result =
                            CersService.PopulateStagingTables(view.SelectedFacilities, false,
                                                              view.SelectedPointEmissionsYear,
                                                              SessionUtility.CurrentUser.Email, EISCategory.PointSource);
                        break;
                }
                // The service reports failure with a negative count, which is turned into an
                // exception so it reaches the shared catch.
                if (result < 0)
                {
                    throw new Exception("Error populating staging tables.");
                }

                // The result is the number of facilities staged: 1 gives "Data successfully staged
                // for 1 facility.", 3 gives "...for 3 facilities.", and 0 gives "...for 0
                // facilities.".
                var successMessage = result == 1
                        ? "Data successfully staged for 1 facility."
                        : string.Format("Data successfully staged for {0} facilities.", result);

                TempData["GlobalMessage"] = new SimpleMessage(successMessage, false);

            }
            catch (Exception ex)
            {
                TempData["GlobalMessage"] = new SimpleMessage("Error while saving data. Please see logs for details.", true);
                Log.Error(ex);
            }

            // The posted model does not bring the SelectLists back, so they are rebuilt with the
            // posted years selected.
            var availableYears = ReportService.GetStageableReportingYears();

            view.FacilityInventoryYears = new SelectList(availableYears, view.SelectedFacilityInventoryYear);
            view.PointEmissionsYears = new SelectList(availableYears, view.SelectedPointEmissionsYear);

            return View(view);
        }

        [AppRoleValidation(AppUserRoleType.AgencyAdmin, AppUserRoleType.AgencyEditor)]
        [HttpGet]
        [Authorize]
        public ActionResult SubmitEpaData()
        {
            // Years are loaded for FacilityInventory because that is the category the form starts
            // on below.
            var emissionsYears = CersService.GetEmissionYears(EISCategory.FacilityInventory);
            // Sort and then Reverse put the years in descending order, so [2011, 2014, 2008]
            // becomes [2008, 2011, 2014] and then [2014, 2011, 2008], which puts the latest year
            // first in the list.
            emissionsYears.Sort();
            emissionsYears.Reverse();

            // The node endpoint and organization fields start out filled with configured values,
            // and the user can change them before posting.
            var view = new SubmitEpaDataView(CersService.GetReportingPeriodTypes(), emissionsYears)
                {
                    SelectedDataCategory = EISCategory.FacilityInventory,
                    Password = Properties.Get("node.endpoint.password").ToString(),
                    UserName = Properties.Get("node.endpoint.username").ToString(),
                    InventoryNodeUrl = Properties.Get("node.endpoint.url").ToString(),
                    OrganizationName = Properties.Get("node.organization").ToString()
                };

            return View(view);
        }

        [AppRoleValidation(AppUserRoleType.AgencyAdmin, AppUserRoleType.AgencyEditor)]
        [Authorize]
        [HttpPost]
        public ActionResult SubmitEpaData(SubmitEpaDataView view)
        {
            if (String.IsNullOrWhiteSpace(view.AuthorName))
            {
                ModelState.AddModelError("AuthorName", "Required");
            }
            if (String.IsNullOrWhiteSpace(view.OrganizationName))
            {
                ModelState.AddModelError("OrganizationName", "Required");
            }
            if (String.IsNullOrWhiteSpace(view.SelectedSubmissionType))
            {
                ModelState.AddModelError("SelectedSubmissionType", "Required");
            }
            if (String.IsNullOrWhiteSpace(view.SelectedReportType))
            {
                ModelState.AddModelError("SelectedReportType", "Required");
            }
            // An int that is missing from the form binds as 0, so 0 is treated as no inventory
            // year chosen.
            if (view.SelectedInventoryYear == 0)
            {
                ModelState.AddModelError("SelectedInventoryYear", "Required");
            }
            if (String.IsNullOrWhiteSpace(view.InventoryNodeUrl))
            {
                ModelState.AddModelError("InventoryNodeUrl", "Required");
            }
            if (String.IsNullOrWhiteSpace(view.UserName))
            {
                ModelState.AddModelError("UserName", "Required");
            }
            if (String.IsNullOrWhiteSpace(view.Password))
            {
                ModelState.AddModelError("Password", "Required");
            }

            // At all costs, prevent invalid values from going down the pipeline.
            if (ModelState.IsValid)
            {
                // submission is created outside the try block so the Communication handler can
                // still read its Id. Because it is passed as out, the handler sees whatever
                // SubmitToEpa had assigned before it threw, or else this new empty instance.
                var submission = new EisSubmission();
                try
                {
                    #region variable assignment and parameter object construction

                    // The node type defaults to Test. A configured "v20" or "v11" picks V20 or
                    // V11, and any other value keeps Test.
                    var endpointSystemFlavor = NodeType.Test;

                    if (Properties.Get("node.type") == "v20")
                    {
                        endpointSystemFlavor = NodeType.V20;
                    }
                    if (Properties.Get("node.type") == "v11")
                    {
                        endpointSystemFlavor = NodeType.V11;
                    }
                    var productionOption = false;
                    // Only the exact, case-sensitive value "Production" makes this a production
                    // submission; anything else is sent as non-production.
                    if (view.SelectedSubmissionType == "Production")
                    {
                        productionOption = true;
                    }

                    // Determine what type of database we're reading from.
                    var dataSource = DatabaseType.OleDb;
                    // Only the exact provider name System.Data.OracleClient selects the Oracle
                    // reader; every other provider value uses OleDb.
                    if (Properties.Get("data.provider") == "System.Data.OracleClient")
                    {
                        dataSource = DatabaseType.OracleDb;
                    }

                    // Assemble necessary info into parameter objects for service calls
                    var databaseParams = new DatabaseParameters(dataSource, Properties.Get("data.connection"));
                    var endpointParams = new NodeEndpointParameters(endpointSystemFlavor, view.InventoryNodeUrl,
                                                                    view.UserName, view.Password);
                    var submissionParams = new SubmissionParameters(view.AuthorName, view.OrganizationName,
                                                                    SessionUtility.CurrentUser.Email,
                                                                    productionOption,
                                                                    view.SelectedInventoryYear,
                                                                    view.SelectedDataCategory);
                    // The attachment folder is set after construction from configuration and is
                    // not part of the constructor.
                    submissionParams.AttachmentFolderPath = Properties.Get("node.attachment.folder.path");

                    #endregion

                    // Do the deed
                    CersService.SubmitToEpa(databaseParams, endpointParams, submissionParams, out submission);

                    // Build a success message and audit entry.
                    TempData["GlobalMessage"] = new SimpleMessage("Successfully submitted EPA EIS data.", false);
                    // A successful submission is audited with the user's email and client address
                    // before redirecting, so it is recorded even though the message appears on the
                    // next page.
                    var auditEvent = new AppEventModel(EventType.Audit, SessionUtility.CurrentUser.Email,
                                                       "Successfully submitted EPA EIS data.", Request.UserHostAddress);
                    UserService.Audit(auditEvent);

                    return RedirectToAction("EpaSubmissions");
                }
                catch (EIS4EltatraException esEx)
                {
                    // Determine what kind of message to show and save to an audit event.
                    var errorDescription = esEx.ExceptionType.ToDescription();
                    // Each failure category shows its description. Validation errors also append
                    // the exception message so the user sees which check failed, and categories
                    // without their own case fall back to a generic text.
                    switch (esEx.ExceptionType)
                    {
                        case ExceptionType.Xsd:
                            TempData["GlobalMessage"] = new SimpleMessage(errorDescription, true);
                            break;
                        case ExceptionType.Communication:
                            // For communication failures the message gets an HTML link to
                            // GetEisXml for this submission's Id, so the user can download the XML
                            // that was generated.
                            var xmlUrl = Url.Action("GetEisXml", new { id = submission.Id });
                            var extraInfo = String.Format(" <a href='{0}'>{1}</a>", xmlUrl, "Download XML");
                            TempData["GlobalMessage"] = new SimpleMessage(errorDescription + extraInfo, true);
                            break;
                        case ExceptionType.Configuration:
                            TempData["GlobalMessage"] = new SimpleMessage(errorDescription, true);
                            break;
                        case ExceptionType.Validation:
                            TempData["GlobalMessage"] = new SimpleMessage(errorDescription + esEx.Message, true);
                            break;
                        case ExceptionType.Executing:
                            TempData["GlobalMessage"] = new SimpleMessage(errorDescription, true);
                            break;
                        default:
                            TempData["GlobalMessage"] = new SimpleMessage("Error submitting EPA EIS data.", true);
                            break;
                    }
                    // The audit entry for any EIS failure includes both the category description
                    // and the exception message, so it holds more detail than the on-screen text.
                    var auditEvent = new AppEventModel(EventType.Audit, SessionUtility.CurrentUser.Email,
                                                       String.Format("Error submitting EPA EIS data. {0}: {1}.",
                                                                     errorDescription, esEx.Message),
                                                       Request.UserHostAddress);
                    UserService.Audit(auditEvent);
                    Log.Error(esEx);
                }
                catch (Exception ex)
                {
                    // Unexpected exceptions get a generic on-screen message, while the audit entry
                    // keeps ex.Message.
                    TempData["GlobalMessage"] = new SimpleMessage("Error while saving data. Please see logs for details.", true);
                    var auditEvent = new AppEventModel(EventType.Audit, SessionUtility.CurrentUser.Email,
                                                       String.Format("Error submitting EPA EIS data. {0}.", ex.Message), Request.UserHostAddress);
                    UserService.Audit(auditEvent);
                    Log.Error(ex);
                }
            }

            // This page is "double-posted" on purpose so we need to reload some of these lists.
            view.InitializeReportType(CersService.GetReportingPeriodTypes());
            // The year list is reloaded for whichever category was posted, so a point-source form
            // gets point-source years back.
            view.InitializeInventoryYear(CersService.GetEmissionYears(view.SelectedDataCategory));

            return View(view);
        }

        [Authorize]
        [AppRoleValidation(AppUserRoleType.AgencyAdmin, AppUserRoleType.AgencySubmitter)]
        public ActionResult ViewSubmissionHistory()
        {
            return View();
        }

        [Authorize]
        [AppRoleValidation(AppUserRoleType.AgencyAdmin, AppUserRoleType.AgencySubmitter)]
        public ActionResult GetSubmissions()
        {
            var listView = new ListView<EisSubmission>();
            try
            {
                // Any error from loading submissions is logged and then rethrown, so it still
                // reaches the HandleError filter.
                listView.List = CersService.GetAll();

                return Json(listView, JsonRequestBehavior.AllowGet);
            }
            catch (Exception e)
            {
                Log.Error(e);
                throw e;
            }
        }

        [Authorize]
        [AppRoleValidation(AppUserRoleType.AgencyAdmin, AppUserRoleType.AgencySubmitter)]
        public ActionResult GetEisXml(int id)
        {
            // The stored submission is looked up by id and its GeneratedXmlZip is sent as a
            // download named after the id, so id 42 gives "42.zip".
            var eisSubmission = CersService.CersData.GetById<EisSubmission>(id);
            return File(eisSubmission.GeneratedXmlZip, "application/octet-stream", String.Format("{0}.zip", id));
        }

        [Authorize]
        [AppRoleValidation(AppUserRoleType.AgencyAdmin, AppUserRoleType.AgencySubmitter)]
        public ActionResult GetSubmissionDocument(string transactionId)
        {
            // The submission document is found by its transaction id and the file at its FilePath
            // is served as "<transactionId>.zip".
            var doc = CersService.GetSubmissionDocument(transactionId);
            return File(doc.FilePath, "application/octet-stream", String.Format("{0}.zip", transactionId));
        }
    }
}
