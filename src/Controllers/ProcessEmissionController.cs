/*
 * Serves the MVC pages and JSON endpoints for a facility report's process emission records:
 * listing, viewing and editing records, live calculations for the edit form, downloading an import
 * template, and importing two CSV files. Most actions only shape request values and hand the work
 * to the injected services. The import runs in a fixed order: parse processes, parse emissions
 * against those processes, tag context, recalculate, validate, and save only if no error was
 * found. When errors remain, it writes them to a CSV in the temp folder.
 * GetValidationReportDocument later rebuilds that same file name to serve the file, so both must
 * resolve the same report number and selected facility.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using Eltatra.CustomActionResult;
using Eltatra.Data;
using Eltatra.Filter;
using Eltatra.Models;
using Eltatra.Models.ErrorHandling;
using Eltatra.Service;
using Eltatra.Utility;
using Eltatra.Validation;
using Eltatra.Validation.Attribute;
using Eltatra.Validation.Spring;
using Eltatra.ViewModels;

namespace Eltatra.Controllers
{
    [HandleError]
    public class ProcessEmissionController : BaseController
    {
        /// <summary>
        /// Settable service properties that Init checks, so they must be assigned before Init runs;
        /// ProcessEmissionService carries almost all of the record logic.
        /// </summary>
        public IProcessEmissionService ProcessEmissionService { get; set; }
        public IUnitProcessService UnitProcessService { get; set; }
        public IReportService ReportService { get; set; }
        /// <summary>
        /// Validates the whole ImportSummaryViewModel in the POST Import, after the parsed
        /// emissions have been recalculated.
        /// </summary>
        public ObjectValidator ImportValidator { get; set; }

        /// <summary>
        /// Runs the base setup first, then passes each of the three services with its name to
        /// ArgumentValidationUtility.ThrowOnNull, so a missing service shows up here rather than in
        /// the middle of an action.
        /// </summary>
        public override void Init()
        {
            base.Init();
            ArgumentValidationUtility.ThrowOnNull(ProcessEmissionService, "ProcessEmissionService");
            ArgumentValidationUtility.ThrowOnNull(UnitProcessService, "UnitProcessService");
            ArgumentValidationUtility.ThrowOnNull(ReportService, "ReportService");
        }

        [Authorize]
        [HttpGet]
        public ActionResult List(int reportId, int facilityId, int page = 0)
        {
            // Marks the facility as selected before the report is loaded; the view gets only the
            // report and a record count.
            SetSelectedFacility(facilityId);
            var model = new ProcessEmissionView();
            model.Report = UserService.FacilityData.GetReport(facilityId, reportId);
            model.NumberOfRecords = ProcessEmissionService.CountProcessEmissions(model.Report.Id);

            return View(model);
        }

        [HttpGet]
        [Authorize]
        public JsonResult GetEmissionFactors(string pollutantCode, string calculationMethodCode, string sccCode, string emissionFactorUomCode)
        {
            // Wraps the factor strings in a ListView; AllowGet is needed because MVC refuses to
            // return JSON for a GET request without it.
            var result = new ListView<string>();
            result.List = ProcessEmissionService.GetEmissionFactors(pollutantCode, calculationMethodCode, sccCode, emissionFactorUomCode);
            return Json(result, JsonRequestBehavior.AllowGet);
        }

        [Authorize]
        [HttpGet]
        public JsonResult CalculateControlEfficiency(int unitProcessId, string pollutantCode)
        {
            // Lets the edit form fetch a control efficiency for the chosen unit process and
            // pollutant without posting the form.
            var result = ProcessEmissionService.CalculateControlEfficiency(unitProcessId, pollutantCode);
            return Json(result, JsonRequestBehavior.AllowGet);
        }

        [HttpGet]
        [Authorize]
        public JsonResult CalculateEmissions(int unitProcessId, decimal? annualThroughput, string annualThroughputUom, string pollutantCode, string emissionCalculationMethod, decimal? emissionFactor, string emissionFactorUom, string annualThroughputTypeCode, decimal? percentAshContent, decimal? percentSulfurContent, decimal? actualSummerSeasonDays, decimal? percentSummerActual, decimal? percentOzoneSeasonActual, decimal? totalEmissions, string scc)
        {
            // Collects the query values into one EmissionCalculation; the constructor arguments
            // follow the method's parameter order, so both must change together.
            var emissionCalc = new EmissionCalculation(unitProcessId, annualThroughput, annualThroughputUom, pollutantCode, emissionCalculationMethod, emissionFactor, emissionFactorUom, annualThroughputTypeCode, percentAshContent, percentSulfurContent, actualSummerSeasonDays, percentSummerActual, percentOzoneSeasonActual, totalEmissions, scc);


            var result = ProcessEmissionService.CalculateEmissions(emissionCalc);
            return Json(result, JsonRequestBehavior.AllowGet);
        }

        [HttpGet]
        [Authorize]
        public JsonResult Get(int reportId = 0, int facilityId = 0, int emissionUnitId = 0, int unitProcessId = 0, int page = 0)
        {
            var model = new ListView<ProcessEmissionListItem>();

            // Chooses the rows three ways: with unitProcessId > 0 it loads the emission unit's
            // rows and keeps those whose UnitProcess.Id matches, e.g. unitProcessId 5 and
            // emissionUnitId 2 returns unit 2's rows for process 5; with only emissionUnitId > 0
            // it returns all of that unit's rows; otherwise it returns one page of the whole
            // report.
            if (unitProcessId > 0)
            {
                model.List.AddRange(ProcessEmissionService.GetProcessEmissionListItems(reportId, emissionUnitId).Where(x => x.UnitProcess.Id == unitProcessId));
            }
            else
            {
                // If emissionUnitId is 0 then get all emissions in report and pass 0 for facilitywide param:
                model.List = emissionUnitId > 0 ? ProcessEmissionService.GetProcessEmissionListItems(reportId, emissionUnitId) :
                                             ProcessEmissionService.GetProcessEmissionListItemsByReport(reportId, page, 0);
            }

            // Uses LargeJsonResult with MaxJsonLength set to int.MaxValue so a long list for a
            // whole report is not refused by the serializer's default length limit.
            return new LargeJsonResult() { Data = model, MaxJsonLength = int.MaxValue, JsonRequestBehavior = JsonRequestBehavior.AllowGet };
        }

        [HttpGet]
        [Toggle]
        [Authorize]
        public ActionResult Details(int id, int reportId, int facilityId, int? unitProcessId)
        {
            var model = new ProcessEmissionDetailView();
            // A missing unitProcessId is passed on as 0.
            model.ProcessEmission = ProcessEmissionService.GetProcessEmission(id, unitProcessId.HasValue ? unitProcessId.Value : 0);
            model.Report = FacilityService.GetFacilityEmissionReport(facilityId, reportId);

            SetSelectedFacility(facilityId);
            // Field settings come from the "ProcessEmission"/"Details" page context, which is
            // separate from the Edit context.
            model.Fields = PageService.GetPageFields(GetPageContext("ProcessEmission", "Details"));

            return View(model);
        }

        [HttpGet]
        [Toggle]
        [Authorize]
        [AppRoleValidation(AppUserRoleType.AgencyEditor, AppUserRoleType.FacilityEditor)]
        public ActionResult Edit(int id, int reportId, int facilityId, int? unitProcessId)
        {
            var model = new ProcessEmissionDetailView();
            model.ProcessEmission = ProcessEmissionService.GetProcessEmission(id, unitProcessId.HasValue ? unitProcessId.Value : 0);
            model.Report = FacilityService.GetFacilityEmissionReport(facilityId, reportId);
            model.Fields = PageService.GetPageFields(GetPageContext("ProcessEmission", "Edit"));

            // An Id of 0 is treated as a new record, which starts with IsCbi false and IsReported
            // true.
            if (model.ProcessEmission.Id == 0)
            {
                model.ProcessEmission.IsCbi = false;
                model.ProcessEmission.IsReported = true;
            }

            // Makes sure the form has at least one emission row to bind: agency users get an
            // AgencyEmission, everyone else a PublicEmission.
            if (model.ProcessEmission.Emissions == null || model.ProcessEmission.Emissions.Count() == 0)
            {
                model.ProcessEmission.Emissions = new List<Emission>();

                if (SessionUtility.CurrentUser.IsAgencyUser())
                {
                    model.ProcessEmission.Emissions.Add(new AgencyEmission());
                }
                else
                {
                    model.ProcessEmission.Emissions.Add(new PublicEmission());
                }
            }

            return View(model);
        }

        [HttpPost]
        [Toggle]
        [Authorize]
        [AppRoleValidation(AppUserRoleType.FacilityEditor, AppUserRoleType.AgencyEditor)]
        public ActionResult Edit(ProcessEmissionDetailView model, int reportId, int facilityId, bool ? calculateSeasonalTotals,  bool? calculateEmissions)
        {
            // Loads the report from the service, because the posted model does not carry it.
            var facilityReport = ReportService.GetReportFacility(facilityId, reportId);
            
            // Assign the report
            model.Report = facilityReport.Report;

            // Links each posted emission back to its parent record before validation, since
            // binding from the form leaves that reference unset.
            foreach (var emission in model.ProcessEmission.Emissions)
            {
                emission.ProcessEmission = model.ProcessEmission;
            }

            if (Validator.Validate(model, ModelState))
            {
                // With calculateSeasonalTotals true the totals are computed into the model and
                // nothing is saved; control then falls through and redisplays the form with the
                // computed values.
                if (calculateSeasonalTotals.HasValue && calculateSeasonalTotals.Value == true)
                {
                    ProcessEmissionService.CalculateSeasonalTotals(model.ProcessEmission);
                }
                else
                {
                    // Save
                    model.ProcessEmission = ProcessEmissionService.SaveProcessEmission(model.ProcessEmission, model.CustomFields);
                    TempData["GlobalMessage"] = new SimpleMessage("The process emission was successfully updated.");

                    // ToggleInfo is present only when the user arrived through record toggling.
                    var toggleInfo = GetTempData<ToggleInfo>("ToggleInfo");

                    if (toggleInfo != null)
                    {
                        // After editing a record with toggle it is necessary to update the ToggleInfo in Session since a potential new
                        // record has been created
                        toggleInfo.Records[toggleInfo.CurrentIndex].RecordId = model.ProcessEmission.Id;

                        return RedirectToAction("Edit", new
                        {
                            id = model.ProcessEmission.Id,
                            reportId = reportId,
                            facilityId = facilityId,
                            unitProcessId = model.ProcessEmission.UnitProcessId,
                            index = toggleInfo.CurrentIndex
                        });
                    }
                    return RedirectToAction("List", new { reportId = reportId, facilityId = facilityId });
                }
            }
            
            // The error banner is set only when validation failed; a valid seasonal-totals request
            // redisplays the form without it.
            if (!ModelState.IsValid) TempData["GlobalMessage"] = new SimpleMessage(ErrorOnSave, true);
            // Fields and Report are not posted back, so they are reloaded before the view is shown
            // again.
            model.Fields = PageService.GetPageFields(GetPageContext("ProcessEmission", "Edit"));
            model.Report = FacilityService.GetFacilityEmissionReport(facilityId, reportId);

            return View(model);

        }

        [Authorize]
        public FileStreamResult DownloadTemplate(int reportId)
        {
            // The service writes the zip into the stream, which must then be rewound to 0;
            // otherwise File would start reading at the end and send nothing.
            var memStream = new MemoryStream();
            ProcessEmissionService.GenerateProcessEmissionsTemplatesZip(reportId, memStream);
            memStream.Position = 0;
            var agencyReport = ReportService.ReportData.GetById<AgencyReport>(reportId);
            var reportFacility = ReportService.FacilityData.GetReportFacility<PublicFacilityModel>(reportId);

            // The download name joins report number, facility identifier and a fixed suffix, e.g.
            // 12 and "F9" give "12_F9_Emissions_Report_Template.zip".
            return File(memStream, "application/octet-stream", String.Format("{0}_{1}_{2}", agencyReport.Number, reportFacility.FacilityIdentifier, "Emissions_Report_Template.zip"));
        }

        [Authorize]
        [HttpGet]
        [AppRoleValidation(AppUserRoleType.FacilityEditor)]
        public ActionResult Import(int reportId, int facilityId)
        {
            var model = ReportService.GetReportFacility(facilityId, reportId).Report;

            return View(model);
        }

        [Authorize]
        [HttpPost]
        [AppRoleValidation(AppUserRoleType.FacilityEditor)]
        public ActionResult Import(int reportId, int facilityId, HttpPostedFileBase processesCsvFile, HttpPostedFileBase processEmissionsCsvFile)
        {
            // Either file may be left out; each part runs only for a file that was posted.
            var model = new ImportSummaryViewModel();
            model.ReportId = reportId;
            model.FacilityId = facilityId;
            model.Report = ReportService.GetReportFacility(facilityId, reportId).Report;

            // Import Process data:
            if (processesCsvFile != null)
            {
                try
                {
                    CsvParserError error;
                    // Parse problems come back two ways: an error object returned through the out
                    // parameter, whose errors are added when HasErrors is set, and a thrown
                    // CsvParserError, which the catch turns into rule errors.
                    model.ProcessEmissions = ProcessEmissionService.ImportProcesses(processesCsvFile.InputStream, reportId, out error);
                    if (error.HasErrors)
                        model.AddErrors(error);
                }
                catch(CsvParserError e)
                {
                    model.Errors.List.AddRange(e.ToRuleErrorList());
                }
            }
            
            // Import ProcessEmission data:
            if (processEmissionsCsvFile != null)
            {
                try
                {
                    // The processes parsed above are passed in, so process rows must be imported
                    // before emission rows.
                    model.Emissions = ProcessEmissionService.ImportEmissions(processEmissionsCsvFile.InputStream, reportId, model.ProcessEmissions);    
                }
                catch (CsvParserError e)
                {
                    model.Errors.List.AddRange(e.ToRuleErrorList());
                }
            }

            // Setup context for each record (to show proper context in error messages - the context follows the "~" delimiter)
            if (model.Errors.Count == 0)
            {
                // Context is appended after a "~" so that the error cleanup near the end can split
                // it back out of each message.
                model.ProcessEmissions.ForEach(p => p.SetContext("~"));
                // Recalculation errors and then validator errors are added only when parsing found
                // none, so parse errors are never followed by later-stage noise.
                model.Emissions.ForEach(e => e.SetContext(string.Format("~Emission Unit: {0}, Process: {1},", e.EmissionUnitIdentifier, e.UnitProcessIdentifier)));

                // Recalculate Emissions
                model.Errors.List.AddRange(ProcessEmissionService.RecalculateEmissions(model.Emissions));

                // Validate
                model.Errors.List.AddRange(ImportValidator.Validate(model));
            }

            // Save if no errors:
            if (model.Errors.Count == 0)
            {
                // Saving happens only on an error-free import; the returned counts feed the
                // success message.
                model.NumOfProcessesImported = ProcessEmissionService.SaveProcesses(model.ProcessEmissions).Count();
                model.NumOfEmissionsImported = ProcessEmissionService.SaveProcessEmissions(model.Emissions).Count();
            }
            
            // Remove " ~ ..." From Error Message that is used to display the context. ex:
            // HERE WE HAVE THE MESSAGE WITH A CONTEXT: Invalid value found on line 8. The field Equip Install Date must contain a valid date in MM/DD/YYYY format. ~ Emission Unit: 1, Process: 1
            // We need to remove the " ~ Emission Unit: 1, Process: 1" from the Message and move it to the Context property, because messages for errors in
            // the Process and ProcessEmission files are shown in the same error list
            if      (model.Errors.Count == 0) TempData["GlobalMessage"]               = new SimpleMessage(String.Format("Successfully imported {0} process records and {1} process emission records.", model.NumOfProcessesImported, model.NumOfEmissionsImported));
            else {

                foreach (var rule in model.Errors.List)
                {
                    var messageDelimiterLocation = rule.Message.IndexOf("~");
                    if (messageDelimiterLocation > -1)
                    {
                        rule.Context = rule.Message.Substring(messageDelimiterLocation + 1).Trim();
                        rule.Message = rule.Message.Substring(0, messageDelimiterLocation - 1).Trim();
                    }
                }

                // The error list is written to disk so that GetValidationReportDocument can serve
                // it on a later request.
                if (model.Errors.Count > 0)
                    CreateCsvFromErrors(model.Errors, model.Report.Number, AppUser.SelectedFacility.Facility.FacilityIdentifier);
            }
            // A clean import redirects to the facility's report page; otherwise the summary view
            // shows the errors.
            return model.Errors.Count == 0 ? RedirectToAction("Report", "Facility", new { id = reportId, facilityId = facilityId }) : (ActionResult)View("ImportSummary", model);
        }

        public ActionResult GetValidationReportDocument(int facilityId, int reportId)
        {
            // Rebuilds the name that CreateCsvFromErrors used, from the report number and the
            // currently selected facility, and serves the file from the temp folder.
            var report = ReportService.GetAgencyReport(facilityId, reportId);
            var outputFileName = String.Format("{0}_{1}_{2}", report.Number, AppUser.SelectedFacility.Facility.FacilityIdentifier, "Import_Error_List.csv");
            var fullFileName = Path.Combine(Path.GetTempPath(), outputFileName);
            
            return File(fullFileName, "text/csv", outputFileName);
        }

        /// <summary>
        /// Writes an "Error","Context" header and then one CSV line per rule error, in list order.
        /// File.WriteAllText replaces any earlier file with the same name, so only the latest
        /// failed import for a report and facility is kept.
        /// </summary>
        private void CreateCsvFromErrors(ListView<RuleError> model, int reportYear, string facilityIdentifier)
        {
            if (model.Count > 0)
            {
                var sb = new System.Text.StringBuilder();
                sb.AppendLine(CsvUtility.CreateLine("Error", "Context"));
                for (var i = 0; i < model.Count; i++)
                    sb.AppendLine(CsvUtility.CreateLine(model.List[i].Message, model.List[i].Context));

                var fullFileName = Path.Combine(Path.GetTempPath(), String.Format("{0}_{1}_{2}", reportYear, facilityIdentifier, "Import_Error_List.csv"));
                System.IO.File.WriteAllText(fullFileName, sb.ToString());
            }
        }
    }
}
