/*
 * Manages process throughput records and their per-pollutant emissions for a report. It computes
 * annual and seasonal totals, runs emission calculations through the data layer, and moves both
 * kinds of record in and out of CSV files. Export builds two data CSVs plus a reference-code CSV
 * and zips them. Import parses the matching CSVs by header name, collects cell and foreign-key
 * problems in a CsvParserError, and resolves identifiers against stored unit processes; separate
 * save methods then write in one session transaction. Subclasses supply the abstract loading,
 * listing and saving methods the shared code calls, and the calculations read the current report
 * from SessionUtility.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using System.Transactions;
using Ionic.Zip;

using NHibernate;

using Eltatra.Models;
using Eltatra.Data;
using Eltatra.Utility;
using Eltatra.ViewModels;
using Eltatra.Models.ErrorHandling;
using Eltatra.Validation.Spring;

namespace Eltatra.Service
{
    /// <summary>
    /// Shared base for process emission services: concrete subclasses implement the abstract
    /// loaders and queries, and the recalculation, import and export code here calls them without
    /// depending on how records are fetched.
    /// </summary>
    public abstract class ProcessEmissionService : BaseService, IProcessEmissionService
    {
        #region Constants

        //CSV HeaderNames
        private const string EmissionUnitIdCsvHeader            = "EmissionUnitId";
        /// <summary>
        /// These header texts are written into the exported templates and looked up again by name
        /// on import, so changing one changes both the template and what an uploaded file must
        /// contain. The October to December headers end in Quantity while the other months do not;
        /// import expects exactly these strings.
        /// </summary>
        private const string ProcessIdCsvHeader                 = "ProcessId";
        private const string AnnualThroughputQuantityCsvHdr     = "ThroughputQuantity";
        private const string AnnualThroughputUnitCsvHdr         = "ThroughputUnit";
        private const string AnnualThroughputMaterialCsvHdr     = "ThroughputMaterial";
        private const string ThroughputTypeCsvHdr               = "ThroughputType";
        private const string JanThroughputCsvHdr                = "JanuaryThroughput";
        private const string FebThroughputCsvHdr                = "FebruaryThroughput";
        private const string MarchThroughputCsvHdr              = "MarchThroughput";
        private const string AprilThroughputCsvHdr              = "AprilThroughput";
        private const string MayThroughputCsvHdr                = "MayThroughput";
        private const string JuneThroughputCsvHdr               = "JuneThroughput";
        private const string JulyThroughputCsvHdr               = "JulyThroughput";
        private const string AugThroughputCsvHdr                = "AugustThroughput";
        private const string SeptThroughputCsvHdr               = "SeptemberThroughput";
        private const string OctThroughputCsvHdr                = "OctoberThroughputQuantity";
        private const string NovThroughputCsvHdr                = "NovemberThroughputQuantity";
        private const string DecThroughputCsvHdr                = "DecemberThroughputQuantity";
        private const string ActlHrsOperationCsvHdr             = "ActualHrsOperation";
        private const string AvgHrsPerDayCsvHdr                 = "AvgHrsPerDay";
        private const string AvgDaysPerWeekCsvHdr               = "AvgDaysPerWeek";
        private const string AvgWeeksPerYearCsvHdr              = "AvgWeeksPerYear";
        private const string WinterOpPctCsvHdr                  = "DecToFebPercent";
        private const string SpringOpPctCsvHdr                  = "MarToMayPercent";
        private const string SummerOpPctCsvHdr                  = "JunToAugPercent";
        private const string FallOpPctCsvHdr                    = "SepToNovPercent";
        private const string TotalOzoneSeasonDaysCsvHdr         = "TotalOzoneSeasonDays";
        private const string TotalSummerSeasonDaysCsvHdr        = "TotalSummerSeasonDays";
        private const string TotalCOSeasonDaysCsvHdr            = "TotalCOSeasonDays";
        private const string AshPctCntCsvHdr                    = "AshContentPercent";
        private const string SulfurPctCntCsvHdr                 = "SulfurContentPercent";
        private const string HeatContentCsvHdr                  = "HeatContent";
        private const string IsReportedCsvHdr                   = "IsReported";
        private const string IsConfidentialCsvHdr               = "IsConfidential";
        private const string CommentsCsvHdr                     = "Comments";
        
        /// <summary>
        /// Columns used only by the per-pollutant emissions CSV; that file also reuses
        /// EmissionUnitIdCsvHeader, ProcessIdCsvHeader and CommentsCsvHdr from above.
        /// </summary>
        private const string PollutantCodeCsvHeader             = "PollutantCode";
        private const string CalcMethodCsvHeader                = "CalculationMethod";
        private const string EmissionFactorCsvHeader            = "EmissionFactor";
        private const string EmissionFactorUnitCsvHeader        = "EmissionFactorUnit";
        private const string EmissionQtyCsvHeader               = "EmissionQty";

        #endregion

        #region Services and Data

        /// <summary>
        /// Collaborators are held in plain fields behind public setters and must be assigned before
        /// use; Init checks ProcessEmissionData, while UnitProcessData and EmissionData are
        /// dereferenced without a check by the import, save and recalculation code.
        /// </summary>
        private IUnitProcessService        unitProcessService;
        private IProcessEmissionData       processEmissionData;
        private IEmissionData              emissionData;
        private IUnitProcessData           unitProcessData;
        private IEmissionUnitData          emissionUnitData;

        public IUnitProcessService UnitProcessService
        {
            get { return unitProcessService; }
            set { unitProcessService = value; }
        }
        public IProcessEmissionData ProcessEmissionData
        {
            get { return processEmissionData; }
            set { processEmissionData = value; }
        }
        public IEmissionData EmissionData
        {
            get { return emissionData; }
            set { emissionData = value; }
        }
        public IUnitProcessData UnitProcessData
        {
            get { return unitProcessData; }
            set { unitProcessData = value; }
        }
        public IEmissionUnitData EmissionUnitData
        {
            get { return emissionUnitData; }
            set { emissionUnitData = value; }
        }
        #endregion

        #region Lookup Functions

        /// <summary>
        /// Runs the base initialisation first, then fails fast if ProcessEmissionData has not been
        /// assigned, since the calculation, import, export and save paths here all call it.
        /// </summary>
        public override void Init()
        {
            base.Init();

            ArgumentValidationUtility.ThrowOnNull(ProcessEmissionData, "ProcessEmissionData");
        }

        #endregion
        
        #region Abstract Methods

        /// <summary>
        /// Members each concrete service must supply; the shared code calls LoadEmissions and
        /// LoadUnitProcessDetails during recalculation, the getters during save, import and export,
        /// and the Id-based delete from the overload below.
        /// </summary>
        public abstract void LoadEmissions(ProcessEmission pe);
        public abstract void LoadUnitProcessDetails(ProcessEmission processEmission);
        public abstract ProcessEmission GetProcessEmission(int id);
        public abstract List<ProcessEmission> GetProcessEmissionList(int reportId);
        public abstract List<ProcessEmission> GetProcessEmissionList(int reportId, bool fullyLoad);
        public abstract ProcessEmission GetProcessEmission(int id, int unitProcessId);
        public abstract ProcessEmission GetProcessEmission(int id, UnitProcess unitProcess);
        public abstract ProcessEmission SaveProcessEmission(ProcessEmission processEmission, List<CustomFieldView> customFields);
        public abstract List<ProcessEmissionListItem> GetProcessEmissionListItemsByReport(int reportId, int reportYear);
        public abstract List<ProcessEmissionListItem> GetProcessEmissionListItemsByReport(int reportId, int pageNum, int pageSize);
        public abstract List<ProcessEmissionListItem> GetProcessEmissionListItems(int reportId, int emissionUnitId);
        public abstract List<ProcessEmissionListItem> GetProcessEmissionListItemsByUnitProcess(int unitProcessId);
        public abstract int CountProcessEmissions(int reportId);
        public abstract void DeleteProcessEmission(int id);

        #endregion

        #region IProcessEmissionService

        /// <summary>
        /// Deletes by Id through the abstract overload, so the argument must not be null; nothing
        /// else on the object is read.
        /// </summary>
        public void DeleteProcessEmission(ProcessEmission processEmission)
        {
            DeleteProcessEmission(processEmission.Id);
        }


        /// <summary>
        /// Pass-through to the data layer; the four codes are forwarded unchanged and the matching
        /// factors come back as strings.
        /// </summary>
        public List<string> GetEmissionFactors(string pollutantCode, string calculationMethodCode,
            string sccCode, string emissionFactorUomCode)
        {
            return ProcessEmissionData.GetEmissionFactors(pollutantCode, calculationMethodCode,
                sccCode, emissionFactorUomCode);
        }

        /// <summary>
        /// Uses the report Number held in SessionUtility.CurrentReport, so a current report must be
        /// set in the session before calling.
        /// </summary>
        public decimal CalculateControlEfficiency(int unitProcessId, string pollutantCode)
        {
            return ProcessEmissionData.CalculateControlEfficiency(
                SessionUtility.CurrentReport.Number, unitProcessId, pollutantCode);
        }


        /// <summary>
        /// Filters the full report list in memory rather than querying by unit, so it loads every
        /// process emission for the report and needs UnitProcess.EmissionUnit populated on each; a
        /// unit with no processes gives an empty list.
        /// </summary>
        public List<ProcessEmission> GetProcessEmissionList(int reportId, int emissionUnitId)
        {
            var processes = new List<ProcessEmission>();
            foreach (var p in GetProcessEmissionList(reportId))
            {
                if (p.UnitProcess.EmissionUnit.Id == emissionUnitId)
                {
                    processes.Add(p);
                }
            }
            return processes;
        }


        /// <summary>
        /// Overwrites any unit already on the emission with this fixed code, so every emission
        /// inserted by SaveProcessEmissions carries it regardless of the CSV contents.
        /// </summary>
        protected void SetEmissionDefaultValues(Emission emission)
        {
            emission.UomCode = "TON";
        }


        /// <summary>
        /// Fetches the process emissions tied to the control device and recalculates their
        /// emissions in one transaction; the return value counts emissions visited, not rows saved.
        /// </summary>
        public int RecalculateEmissionsByControlDevice(int controlDeviceId)
        {
            var processes = ProcessEmissionData.GetProcessEmissionsByControlDevice(controlDeviceId);
            return RecalculateEmissionsAndSave(processes);
        }


        /// <summary>
        /// Same flow as the control-device variant, keyed on an emission unit instead.
        /// </summary>
        public int RecalculatemMissionsByEmissionUnit(int emissionUnitId)
        {
            var processes = ProcessEmissionData.GetProcessEmissionsByEmissionUnit(emissionUnitId);
            return RecalculateEmissionsAndSave(processes);
        }


        /// <summary>
        /// Looks up one process emission for the unit process, passing 0 as the Id, and wraps it in
        /// a list so the shared save routine can be reused.
        /// </summary>
        public int RecalculateEmissionsByUnitProcess(int unitProcessId)
        {
            var process = GetProcessEmission(0, unitProcessId);
            var processes = new List<ProcessEmission>();
            processes.Add(process);
            return RecalculateEmissionsAndSave(processes);
        }


        /// <summary>
        /// Recalculates in memory without saving: each emission is fed through the data-layer
        /// calculation using its parent ProcessEmission, so every emission needs ProcessEmission
        /// and its UnitProcess set. Failures come back as RuleErrors rather than exceptions, and a
        /// failing emission's values are left unchanged.
        /// </summary>
        public List<RuleError> RecalculateEmissions(List<Emission> emissions)
        {
            var errors = new List<RuleError>();
            foreach (var e in emissions)
            {
                // The calculation input mixes process-level values (throughput, its unit and type,
                // ash and sulfur content, summer days and percent, ozone-season percent, class
                // code) with emission-level ones (pollutant, method, factor and its unit, current
                // total).
                var ec = new EmissionCalculation(e.ProcessEmission.UnitProcessId,
                    e.ProcessEmission.Value, e.ProcessEmission.ValueUomCode, e.PollutantCode,
                    e.CalculationMethodCode, e.Factor, e.FactorDenomenatorUomCode, e.ProcessEmission.ValueTypeCode,
                    e.ProcessEmission.AshContentPercent, e.ProcessEmission.SulfurContentPercent,
                    e.ProcessEmission.ActualSummerSeasonDays, e.ProcessEmission.SummerActivityPercent,
                    CalculatePercentOzoneSeasonActivity(e.ProcessEmission), e.TotalEmissions,
                    e.ProcessEmission.UnitProcess.UnitProcessClassCode);

                ProcessEmissionData.CalculateEmissions(
                    SessionUtility.CurrentReport.Number, ec);

                // Result 0 copies all three outputs back; -1 keeps the existing total but takes
                // the summer-day and ozone-season values; any other value is treated as a failure
                // whose ErrorMessage becomes a RuleError. Example: a result of -1 on an emission
                // with total 12.5 leaves 12.5 in place.
                if (ec.CalculationResult == 0)
                {
                    e.TotalEmissions = ec.TotalEmissions;
                    e.SummerDayEmissions = ec.SummerDayEmissions;
                    e.OzoneSeasonEmissions = ec.OzoneSeasonEmissions;
                }
                else if (ec.CalculationResult == -1)
                {
                    e.SummerDayEmissions = ec.SummerDayEmissions;
                    e.OzoneSeasonEmissions = ec.OzoneSeasonEmissions;
                }
                else
                {
                    //Set empty context so only this error shows
                    e.SetContext(string.Empty);
                    // The error is built from the message alone, with a null first argument, and
                    // then tied to the emission's validation context set just above.
                    var r = new RuleError(null, ec.ErrorMessage);
                    r.Context = e.ValidationContxt;
                    errors.Add(r);
                }
            }

            return errors;
        }


        /// <summary>
        /// Recalculates and persists every emission of the given processes on one session and
        /// transaction, committed only after all processes finish; if anything throws first, Commit
        /// is never reached and the transaction is disposed uncommitted. Each process is fully
        /// loaded first so lookups, unit process details and emissions are in place.
        /// </summary>
        public int RecalculateEmissionsAndSave(List<ProcessEmission> processes)
        {
            var numRecalculated = 0;
            using (ISession session = ProcessEmissionData.GetSession())
            {
                using (ITransaction transaction = session.BeginTransaction())
                {
                    foreach (var p in processes)
                    {
                        LoadCompleteModel(p);
                        LoadEmissions(p);

                        foreach (var e in p.Emissions)
                        {
                            // Every process-level input is read from p here rather than from
                            // e.ProcessEmission, so this path does not rely on the back-links set
                            // by LoadCompleteModel.
                            var ec = new EmissionCalculation(p.UnitProcessId,
                                p.Value, p.ValueUomCode, e.PollutantCode,
                                e.CalculationMethodCode, e.Factor, e.FactorDenomenatorUomCode, p.ValueTypeCode,
                                p.AshContentPercent, p.SulfurContentPercent,
                                p.ActualSummerSeasonDays, p.SummerActivityPercent,
                                CalculatePercentOzoneSeasonActivity(p), e.TotalEmissions,
                                p.UnitProcess.UnitProcessClassCode);

                            ProcessEmissionData.CalculateEmissions(
                                SessionUtility.CurrentReport.Number, ec);

                            // Same result handling as RecalculateEmissions, but 0 and -1 results
                            // are saved on the shared session, and failures are skipped with no
                            // error reported to the caller.
                            if (ec.CalculationResult == 0)
                            {
                                e.TotalEmissions = ec.TotalEmissions;
                                e.SummerDayEmissions = ec.SummerDayEmissions;
                                e.OzoneSeasonEmissions = ec.OzoneSeasonEmissions;

                                EmissionData.SaveOrUpdate(e, session);
                            }
                            else if (ec.CalculationResult == -1)
                            {
                                e.SummerDayEmissions = ec.SummerDayEmissions;
                                e.OzoneSeasonEmissions = ec.OzoneSeasonEmissions;

                                EmissionData.SaveOrUpdate(e, session);
                            }

                            // Counted for every emission, including failures that were not saved.
                            // Example: three emissions with one failure return 3 while only two
                            // are written.
                            numRecalculated++;
                        }
                    }
                    transaction.Commit();
                }
            }
            return numRecalculated;
        }


        /// <summary>
        /// Two modes chosen by the monthly-throughput setting. With monthly totals on, the result
        /// is May through September throughput as a percentage of annual Value, and null unless all
        /// five months are entered and Value is positive, which also rules out division by zero.
        /// Example: May to September of 10 each with Value 100 gives 50 / 100 * 100 = 50.
        /// </summary>
        public decimal? CalculatePercentOzoneSeasonActivity(ProcessEmission processEmission)
        {
            if (Properties.Get("app.enable.monthly.throughput.totals").ToLower() == "true")
            {
                return (processEmission.MayVal != null
                        && processEmission.JuneVal != null
                        && processEmission.JulyVal != null
                        && processEmission.AugustVal != null
                        && processEmission.SeptemberVal != null
                        && processEmission.Value != null
                        && processEmission.Value > 0)
                    ? (processEmission.MayVal.Value + processEmission.JuneVal.Value + processEmission.JulyVal.Value +
                       processEmission.AugustVal.Value +
                       processEmission.SeptemberVal.Value) / processEmission.Value.Value * 100
                    : (decimal?)null;
            }
            else
            {
                // Without monthly totals, the summer percent is returned as the ozone-season
                // share, but only when spring, summer and fall percents are all present; otherwise
                // null.
                return (processEmission.SpringActivityPercent != null
                        && processEmission.SummerActivityPercent != null
                        && processEmission.FallActivityPercent != null)
                    ? (processEmission.SummerActivityPercent.Value) // just get summer value as total
                    : (decimal?)null;
            }
        }


        /// <summary>
        /// Each season is the sum of its three monthly values, with December counted in winter next
        /// to January and February, stored into the ActivityPercent fields as is. The sums use
        /// lifted nullable addition, so one missing month makes that season null. Example: December
        /// 10, January 20, February 30 give winter 60; a null January gives null.
        /// </summary>
        public void CalculateSeasonalTotals(ProcessEmission processEmission)
        {
            //Calulcate Winter
            processEmission.WinterActivityPercent = (
                processEmission.DecemberVal + processEmission.JanuaryVal
                + processEmission.FebruaryVal);

            //Calulcate Spring
            processEmission.SpringActivityPercent = (
                processEmission.MarchVal + processEmission.AprilVal
                + processEmission.MayVal);

            //Calulcate Summer
            processEmission.SummerActivityPercent = (
                processEmission.JuneVal + processEmission.JulyVal
                + processEmission.AugustVal);

            //Calulcate Fall
            processEmission.FallActivityPercent = (
                processEmission.SeptemberVal + processEmission.OctoberVal
                + processEmission.NovemberVal);
        }

        /// <summary>
        /// Keeps Value and the monthly columns consistent with the monthly-throughput setting: when
        /// it is on, Value is derived from the months; when it is off, the months are discarded and
        /// Value is left as entered.
        /// </summary>
        public void CalculateAnnualTotal(ProcessEmission pe)
        {
            if (Properties.Get("app.enable.monthly.throughput.totals").ToLower() == "true")
            {
                // Make sure at least one month throughput has been entered
                if ((pe.JanuaryVal != null) || (pe.FebruaryVal != null) || (pe.MarchVal != null) ||
                    (pe.AprilVal != null) ||
                    (pe.MayVal != null) || (pe.JuneVal != null) || (pe.JulyVal != null) || (pe.AugustVal != null) ||
                    (pe.SeptemberVal != null) || (pe.OctoberVal != null) || (pe.NovemberVal != null) ||
                    (pe.DecemberVal != null))
                {
                    // Once any month is present, missing months count as zero. Example: January 5
                    // and March 7 with the rest blank give Value 12.
                    pe.Value = (pe.JanuaryVal ?? 0) +
                               (pe.FebruaryVal ?? 0) +
                               (pe.MarchVal ?? 0) +
                               (pe.AprilVal ?? 0) +
                               (pe.MayVal ?? 0) +
                               (pe.JuneVal ?? 0) +
                               (pe.JulyVal ?? 0) +
                               (pe.AugustVal ?? 0) +
                               (pe.SeptemberVal ?? 0) +
                               (pe.OctoberVal ?? 0) +
                               (pe.NovemberVal ?? 0) +
                               (pe.DecemberVal ?? 0);

                }
                else
                {
                    pe.Value = null; // sum can be zero.
                }
            }
            else
            {
                // With monthly totals off the months are cleared, so they are neither saved nor
                // exported next to a separately entered Value.
                pe.JanuaryVal = null;
                pe.FebruaryVal = null;
                pe.MarchVal = null;
                pe.AprilVal = null;
                pe.MayVal = null;
                pe.JuneVal = null;
                pe.JulyVal = null;
                pe.AugustVal = null;
                pe.SeptemberVal = null;
                pe.OctoberVal = null;
                pe.NovemberVal = null;
                pe.DecemberVal = null;
            }
        }

        /// <summary>
        /// Runs the data-layer calculation for the current session report and returns its result;
        /// unlike the recalculation methods it copies nothing back onto an Emission.
        /// </summary>
        public EmissionCalculation CalculateEmissions(EmissionCalculation emission)
        {
            return ProcessEmissionData.CalculateEmissions(SessionUtility.CurrentReport.Number, emission);
        }


        /// <summary>
        /// Builds three CSVs in memory and writes them as one zip to the caller's stream. The
        /// emissions CSV reads each process's Emissions, so the list is fetched with fullyLoad set.
        /// The report lookup and CSV generation run outside the try, so their errors propagate;
        /// only failures while zipping are caught.
        /// </summary>
        public void GenerateProcessEmissionsTemplatesZip(int reportId, Stream outputStream)
        {
            // The report's Number, not its Id, is what the reference-code lookups receive as their
            // year.
            var report = ProcessEmissionData.GetById<AgencyReport>(reportId);
            var processes = GetProcessEmissionList(reportId, true);

            using (var processesCsv = new MemoryStream(GenerateProcessesCsv(processes)))
            using (var processEmissionsCsv = new MemoryStream(GenerateProcessEmissionsCsv(processes)))
            using (var referenceValuesCsv = new MemoryStream(GenerateReferenceValuesCsv(report.Number)))
            {
                try
                {
                    // add the streams to the zip
                    using (var zip = new ZipFile())
                    {
                        zip.AddEntry("Processes.csv", processesCsv);
                        zip.AddEntry("ProcessEmissions.csv", processEmissionsCsv);
                        zip.AddEntry("ReferenceDataValues.csv", referenceValuesCsv);
                        zip.Save(outputStream);
                    }
                }
                catch (Exception ex)
                {
                    // The exception is logged and not rethrown, so the caller is not told the zip
                    // failed.
                    Log.Error("Error creating Csv Templates for Process Emissions : ", ex);
                }
            }
        }


        /// <summary>
        /// Parses the emissions CSV, then checks each row against stored data and the other rows.
        /// Errors from both stages collect in one CsvParserError, which is thrown at the end if any
        /// were recorded; otherwise the emissions are returned with ProcessEmissionId set.
        /// </summary>
        public List<Emission> ImportEmissions(Stream processEmissionsCsv, int reportId, List<ProcessEmission> processes)
        {
            var exception = new CsvParserError("ProcessEmissions");
            var emissions = new List<Emission>();
            var numLines = 0L;
            try
            {
                // If parsing throws a CsvParserError, this assignment never happens and emissions
                // stays the empty list, so the validation loop below checks nothing and only the
                // parse errors are thrown.
                emissions = ImportProcessEmissionsFromCsv(processEmissionsCsv, exception, out numLines); // parse csv
            }
            catch (CsvParserError ex)
            {
            	// problems might be found, deal with them below
                exception = ex;
            }
            finally
            {
                //now validate foreign keys
                for (var i = 0; i < emissions.Count; i++)
                {
                    ValidateAndSetEmissionForeignKeys(Convert.ToInt32(numLines - emissions.Count + i + 1), emissions[i], 
                        reportId, exception, emissions, processes);
                }

                if (exception.HasErrors)
                {
                    throw exception;
                }
            }

            return emissions;
        }

        /// <summary>
        /// Replaces rather than merges the emissions of every process referenced in the list: all
        /// existing emissions of those processes are deleted, then the supplied ones are inserted,
        /// on one session and transaction. Emissions whose process is not reported are not
        /// inserted, so such a process ends up with none.
        /// </summary>
        public List<Emission> SaveProcessEmissions(List<Emission> emissions)
        {
            var processEmissions = new List<ProcessEmission>();
            foreach (var e in emissions)
            {
                // Each distinct ProcessEmissionId is fetched once, so several emissions of one
                // process share one lookup and one delete below.
                if (!processEmissions.Exists(p => p.Id == e.ProcessEmissionId))
                {
                    // this looks odd, but GetProcessEmission is probably loading a better instance of the processEmission by eagerly fetching related objects
                    processEmissions.Add(GetProcessEmission(e.ProcessEmissionId));
                }
            }

            using (var s = ProcessEmissionData.GetSession())
            using (var t = s.BeginTransaction())
            {
                // begin a transaction on the isolated session and start a commit if all deletes and saves happen w/o error
                // the commit and will rollback any change made on the separate session (if the call is wrapped in a transaction scope)
                t.Begin();
                foreach (var pe in processEmissions)
                {
                    EmissionData.DeleteAllByProcessEmission(pe.Id, s); // delete any existing individual pollutant emissions
                }

                foreach (var e in emissions)
                {
                    // IsReported must have a value here. Single always finds a match because the
                    // first loop fetched a record for every emission's ProcessEmissionId.
                    if (processEmissions.Single(x => x.Id == e.ProcessEmissionId).IsReported.Value) // only create new records if the related process is reported
                    {
                        SetEmissionDefaultValues(e);
                        // then bulk insert (create) the individual pollutant records within the same transaction
                        EmissionData.Create(e, s);
                    }

                }

                t.Commit();
            }

            return emissions;
        }


        /// <summary>
        /// Parses the processes CSV and validates each row, but unlike ImportEmissions it never
        /// throws parse or validation problems: they are handed back through error next to the
        /// processes, and rows with bad cells keep null in those fields.
        /// </summary>
        public List<ProcessEmission> ImportProcesses(Stream processesCsv, int reportId,
            out CsvParserError error)
        {
            error = new CsvParserError("Processes");
            var processes = new List<ProcessEmission>();
            long numOfLines = 0;
            try
            {
                //first parse CSV
                processes = ImportProcessesFromCsv(processesCsv, error, out numOfLines);
            }
            catch (CsvParserError ex)
            {
            	//Problems might be found, so handle below
                error = ex;
            }
            finally
            {
                //now validate foreign keys
                for (var i = 0; i < processes.Count; i++)
                {
                    // Line numbers are rebuilt as in ImportEmissions; each row is then matched to
                    // its stored unit process and existing record before its annual total is
                    // derived.
                    ValidateAndSetProcessEmssionForeignKeys(Convert.ToInt32(numOfLines - processes.Count + i + 1),
                        processes[i], reportId, error, processes);

                    // Runs for every row after the foreign-key step, so Value and the monthly
                    // columns follow the monthly-throughput setting before any save.
                    CalculateAnnualTotal(processes[i]);
                }
            }

            return processes;
        }

        /// <summary>
        /// Saves every process on one session and transaction, stamping update time and user.
        /// IsReported must have a value on each, which ImportProcessesFromCsv ensures by defaulting
        /// it to true.
        /// </summary>
        public List<ProcessEmission> SaveProcesses(List<ProcessEmission> processes)
        {
            using (var s = ProcessEmissionData.GetSession())
            using (var t = s.BeginTransaction())
            {
                t.Begin();
                foreach (var pe in processes)
                {
                    //set cbi to false if the system requires no cbi reporting on processes
                    if (!Convert.ToBoolean(Properties.Get("app.use.process.is.cbi")))
                    {
                        // Reached when the setting reads false; Convert.ToBoolean accepts the
                        // texts true and false in any letter case.
                        pe.IsCbi = false;
                    }

                    //now set defaults and other properties
                    if (!pe.IsReported.Value)
                    {
                        // Unreported processes go through SetValuesAsNull first; the defaults
                        // below still run on every process.
                        pe.SetValuesAsNull();
                    }

                    pe.LastUpdated = DateTime.Now;
                    pe.LastUpdatedBy = SessionUtility.CurrentUser;
                    // Defaults run after the CBI and reported handling and overwrite the type and
                    // operating codes on every row, whatever was imported.
                    SetProcessEmissionDefaultValues(pe);
                    ProcessEmissionData.SaveOrUpdate(pe, s);
                }
                t.Commit();
            }
            
            return processes;
        }


        /// <summary>
        /// Header and value arrays must stay in the same order. Rows are flattened from each
        /// process's Emissions and sorted by emission unit identifier, then process emission Id,
        /// then pollutant code, so a process's pollutants sit together.
        /// </summary>
        public byte[] GenerateProcessEmissionsCsv(List<ProcessEmission> processes)
        {
            var sb = new StringBuilder();
            

            sb.AppendLine(string.Join(",",
                new[] 
                {
                    EmissionUnitIdCsvHeader, 
                    ProcessIdCsvHeader, 
                    PollutantCodeCsvHeader, 
                    CalcMethodCsvHeader, 
                    EmissionFactorCsvHeader, 
                    EmissionFactorUnitCsvHeader, 
                    EmissionQtyCsvHeader,
                    CommentsCsvHdr
                }));


            var emissions = new List<Emission>();
            foreach (var p in processes)
            {
                // Needs Emissions loaded on every process and the identifier fields set on each
                // emission, since the rows read EmissionUnitIdentifier and UnitProcessIdentifier
                // from the emission rather than the process.
                emissions.AddRange(p.Emissions);
            }

            foreach (var eml in emissions.OrderBy(e => e.EmissionUnitIdentifier).ThenBy(e => e.ProcessEmissionId).ThenBy(e => e.PollutantCode))
            {
                sb.AppendLine(CsvUtility.CreateLine(new object[] 
                { 
                    eml.EmissionUnitIdentifier, 
                    eml.UnitProcessIdentifier,
                    eml.PollutantCode,
                    eml.CalculationMethodCode,
                    eml.Factor,
                    eml.FactorDenomenatorUomCode,
                    eml.TotalEmissions,
                    eml.Comment
                }));
            }

            // Encoded as ASCII, so any character outside that range is written as a question mark.
            var data = Encoding.ASCII.GetBytes(sb.ToString());
            return data;
        }


        /// <summary>
        /// Writes one row per process, sorted by emission unit identifier then process identifier;
        /// the header and value arrays must keep the same 35-column order.
        /// </summary>
        public byte[] GenerateProcessesCsv(List<ProcessEmission> processes)
        {
            var sb = new StringBuilder();
            sb.AppendLine(string.Join(",",
                new[] 
                {
                    EmissionUnitIdCsvHeader, 
                    ProcessIdCsvHeader, 
                    AnnualThroughputQuantityCsvHdr, 
                    AnnualThroughputUnitCsvHdr, 
                    ThroughputTypeCsvHdr, 
                    AnnualThroughputMaterialCsvHdr,
                    JanThroughputCsvHdr,
                    FebThroughputCsvHdr,
                    MarchThroughputCsvHdr,
                    AprilThroughputCsvHdr,
                    MayThroughputCsvHdr,
                    JuneThroughputCsvHdr,
                    JulyThroughputCsvHdr,
                    AugThroughputCsvHdr,
                    SeptThroughputCsvHdr,
                    OctThroughputCsvHdr,
                    NovThroughputCsvHdr,
                    DecThroughputCsvHdr,
                    ActlHrsOperationCsvHdr, 
                    AvgHrsPerDayCsvHdr, 
                    AvgDaysPerWeekCsvHdr, 
                    AvgWeeksPerYearCsvHdr, 
                    WinterOpPctCsvHdr, 
                    SpringOpPctCsvHdr, 
                    SummerOpPctCsvHdr, 
                    FallOpPctCsvHdr,
                    TotalOzoneSeasonDaysCsvHdr,
                    TotalSummerSeasonDaysCsvHdr,
                    TotalCOSeasonDaysCsvHdr,
                    AshPctCntCsvHdr,
                    SulfurPctCntCsvHdr,
                    HeatContentCsvHdr,
                    IsReportedCsvHdr, 
                    IsConfidentialCsvHdr, 
                    CommentsCsvHdr
                }));

            // Needs UnitProcess on every process; the two identifiers written here are what the
            // import later matches against stored unit processes.
            foreach (var pe in processes.OrderBy(pe => pe.UnitProcess.EmissionIdentifier).ThenBy(pe => pe.UnitProcess.Identifier))
            {
                sb.AppendLine(CsvUtility.CreateLine(new object[] 
                { 
                    pe.UnitProcess.EmissionIdentifier, 
                    pe.UnitProcess.Identifier,
                    pe.Value,
                    pe.ValueUomCode,
                    pe.ValueTypeCode,
                    pe.MaterialTypeCode,
                    pe.JanuaryVal,
                    pe.FebruaryVal,
                    pe.MarchVal,
                    pe.AprilVal,
                    pe.MayVal,
                    pe.JuneVal,
                    pe.JulyVal,
                    pe.AugustVal,
                    pe.SeptemberVal,
                    pe.OctoberVal,
                    pe.NovemberVal,
                    pe.DecemberVal,
                    pe.ActualHoursPerPeriod, 
                    pe.AvgHoursPerDay, 
                    pe.AvgDaysPerWeek, 
                    pe.AvgWeeksPerPeriod, 
                    pe.WinterActivityPercent, 
                    pe.SpringActivityPercent, 
                    pe.SummerActivityPercent, 
                    pe.FallActivityPercent,
                    pe.TotalOzoneSeasonDays,
                    pe.ActualSummerSeasonDays,
                    pe.TotalCoSeasonDays,
                    pe.AshContentPercent,
                    pe.SulfurContentPercent,
                    pe.HeatContent,
                    pe.IsReported,
                    pe.IsCbi,
                    pe.Comment
                }));
            }

            var data = Encoding.ASCII.GetBytes(sb.ToString());
            return data;
        }


        /// <summary>
        /// Lists the allowed codes for the coded columns as AttributeName, Value, Description,
        /// Notes rows. The attribute name is the column header the code applies to, except that
        /// pollutant rows use the label PollutantTypes rather than the PollutantCode header.
        /// </summary>
        public byte[] GenerateReferenceValuesCsv(int reportYear)
        {
            // Every lookup is filtered by the year passed in, which the zip export takes from the
            // report's Number.
            var operatingTypes = LookupUtility.Get<EpaProcessEmissionCalculationUom>(reportYear);
            var parameterTypes = LookupUtility.Get<EpaProcessEmissionCalculationParameterType>(reportYear);
            var materialTypes = LookupUtility.Get<EpaProcessEmissionCalculationMaterialType>(reportYear);
            var emissionCalcMethods = LookupUtility.Get<EpaEmissionCalculationMethod>(reportYear);
            var emissionFactorUoms = LookupUtility.Get<EpaEmissionFactorDenomenatorUom>(reportYear);
            var pollutants = LookupUtility.Get<EpaPollutant>(reportYear);
            var emissionOperatingTypes = LookupUtility.Get<EpaEmissionOperatingType>(reportYear);
            
            var sb = new StringBuilder();
            sb.AppendLine(string.Join(",",
                new[] { "AttributeName", "Value", "Description", "Notes" }));

            foreach (var item in operatingTypes)
            {
                sb.AppendLine(CsvUtility.CreateLine(
                    new object[] { AnnualThroughputUnitCsvHdr, item.Code, item.Value, "" }));
            }

            foreach (var item in parameterTypes)
            {
                sb.AppendLine(CsvUtility.CreateLine(
                    new object[] { ThroughputTypeCsvHdr, item.Code, item.Value, "" }));
            }

            foreach (var item in materialTypes)
            {
                sb.AppendLine(CsvUtility.CreateLine(
                    new object[] { AnnualThroughputMaterialCsvHdr, item.Code, item.Value, "" }));
            }

            foreach (var item in emissionCalcMethods)
            {
                sb.AppendLine(CsvUtility.CreateLine(
                    new object[] { CalcMethodCsvHeader, item.Code, item.Value, "" }));
            }

            foreach (var item in emissionFactorUoms)
            {
                sb.AppendLine(CsvUtility.CreateLine(
                    new object[] { EmissionFactorUnitCsvHeader, item.Code, item.Value, "" }));
            }

            foreach (var item in pollutants)
            {
                sb.AppendLine(CsvUtility.CreateLine(
                    new object[] { "PollutantTypes", item.Code, item.Value, "" }));
            }

            var data = Encoding.ASCII.GetBytes(sb.ToString());
            return data;
        }
        #endregion

        #region CSV Text Methods


        /// <summary>
        /// Reads one PublicProcessEmission per data row, requesting each column by header name, and
        /// records cell problems in parserError instead of stopping, so a file with bad cells still
        /// yields a row for every line. numOfLines starts one below the parser's LineNumber and
        /// gains one per row; the import methods rebuild line numbers from it.
        /// </summary>
        public List<ProcessEmission> ImportProcessesFromCsv(Stream csvStream, CsvParserError parserError,
            out long numOfLines)
        {
            var processes = new List<ProcessEmission>();
            using (var parser = new EltatraCsvParser(csvStream))
            {
                //Assume headers are on first line
                numOfLines = parser.LineNumber - 1;
                while (parser.NextLine())
                {
                    numOfLines++;
                    // create a PublicProcessEmission so the correct validation rules are used later
                    var process = new PublicProcessEmission();
                    // The identifiers go onto the new object's UnitProcess, which foreign-key
                    // validation replaces with the stored one when it is found.
                    process.UnitProcess.EmissionIdentifier = ParseColumn<string>(parser, numOfLines, EmissionUnitIdCsvHeader, parserError);
                    process.UnitProcess.Identifier = ParseColumn<string>(parser, numOfLines, ProcessIdCsvHeader, parserError);
                    process.Value = ParseColumn<decimal?>(parser, numOfLines, AnnualThroughputQuantityCsvHdr, parserError);
                    process.ValueUomCode = ParseColumn<string>(parser, numOfLines, AnnualThroughputUnitCsvHdr, parserError);
                    process.ValueTypeCode = ParseColumn<string>(parser, numOfLines, ThroughputTypeCsvHdr, parserError);
                    process.MaterialTypeCode = ParseColumn<string>(parser, numOfLines, AnnualThroughputMaterialCsvHdr, parserError);
                    process.JanuaryVal = ParseColumn<decimal?>(parser, numOfLines, JanThroughputCsvHdr, parserError);
                    process.FebruaryVal = ParseColumn<decimal?>(parser, numOfLines, FebThroughputCsvHdr, parserError);
                    process.MarchVal = ParseColumn<decimal?>(parser, numOfLines, MarchThroughputCsvHdr, parserError);
                    process.AprilVal = ParseColumn<decimal?>(parser, numOfLines, AprilThroughputCsvHdr, parserError);
                    process.MayVal = ParseColumn<decimal?>(parser, numOfLines, MayThroughputCsvHdr, parserError);
                    process.JuneVal = ParseColumn<decimal?>(parser, numOfLines, JuneThroughputCsvHdr, parserError);
                    process.JulyVal = ParseColumn<decimal?>(parser, numOfLines, JulyThroughputCsvHdr, parserError);
                    process.AugustVal = ParseColumn<decimal?>(parser, numOfLines, AugThroughputCsvHdr, parserError);
                    process.SeptemberVal = ParseColumn<decimal?>(parser, numOfLines, SeptThroughputCsvHdr, parserError);
                    process.OctoberVal = ParseColumn<decimal?>(parser, numOfLines, OctThroughputCsvHdr, parserError);
                    process.NovemberVal = ParseColumn<decimal?>(parser, numOfLines, NovThroughputCsvHdr, parserError);
                    process.DecemberVal = ParseColumn<decimal?>(parser, numOfLines, DecThroughputCsvHdr, parserError);
                    process.ActualHoursPerPeriod = ParseColumn<decimal?>(parser, numOfLines, ActlHrsOperationCsvHdr, parserError);
                    process.AvgHoursPerDay = ParseColumn<decimal?>(parser, numOfLines, AvgHrsPerDayCsvHdr, parserError);
                    process.AvgDaysPerWeek = ParseColumn<decimal?>(parser, numOfLines, AvgDaysPerWeekCsvHdr, parserError);
                    process.AvgWeeksPerPeriod = ParseColumn<decimal?>(parser, numOfLines, AvgWeeksPerYearCsvHdr, parserError);
                    process.WinterActivityPercent = ParseColumn<decimal?>(parser, numOfLines, WinterOpPctCsvHdr, parserError);
                    process.SpringActivityPercent = ParseColumn<decimal?>(parser, numOfLines, SpringOpPctCsvHdr, parserError);
                    process.SummerActivityPercent = ParseColumn<decimal?>(parser, numOfLines, SummerOpPctCsvHdr, parserError);
                    process.FallActivityPercent = ParseColumn<decimal?>(parser, numOfLines, FallOpPctCsvHdr, parserError);
                    process.TotalOzoneSeasonDays = ParseColumn<decimal?>(parser, numOfLines, TotalOzoneSeasonDaysCsvHdr, parserError);
                    process.ActualSummerSeasonDays = ParseColumn<decimal?>(parser, numOfLines, TotalSummerSeasonDaysCsvHdr, parserError);
                    process.TotalCoSeasonDays = ParseColumn<decimal?>(parser, numOfLines, TotalCOSeasonDaysCsvHdr, parserError);
                    process.AshContentPercent = ParseColumn<decimal?>(parser, numOfLines, AshPctCntCsvHdr, parserError);
                    process.SulfurContentPercent = ParseColumn<decimal?>(parser, numOfLines, SulfurPctCntCsvHdr, parserError);
                    process.HeatContent = ParseColumn<decimal?>(parser, numOfLines, HeatContentCsvHdr, parserError);
                    process.IsReported = ParseColumn<bool?>(parser, numOfLines, IsReportedCsvHdr, parserError);
                    process.IsCbi = ParseColumn<bool?>(parser, numOfLines, IsConfidentialCsvHdr, parserError);
                    process.Comment = ParseColumn<string>(parser, numOfLines, CommentsCsvHdr, parserError);

                    // Blank flags default to not confidential and reported, so SaveProcesses can
                    // read IsReported.Value without meeting a null.
                    if (!process.IsCbi.HasValue)
                    {
                        process.IsCbi = false;
                    }

                    if (!process.IsReported.HasValue)
                    {
                        process.IsReported = true;
                    }

                    processes.Add(process);
                }
            }

            return processes;
        }
        /// <summary>
        /// Same pattern as the processes parser, producing PublicEmission rows holding only
        /// identifiers, codes, factor, total and comment; ProcessEmissionId and ProcessEmission are
        /// left for the validation step to fill.
        /// </summary>
        public List<Emission> ImportProcessEmissionsFromCsv(Stream csvStream, CsvParserError parserError, out long numOfLines)
        {
            var emissions = new List<Emission>();

            using (var parser = new EltatraCsvParser(csvStream))
            {
                //Assume headers are on first line
                numOfLines = parser.LineNumber - 1;
                while (parser.NextLine())
                {
                    numOfLines++;

                    var emission = new PublicEmission(); // need to use PublicEmission class so the validation rules apply
                    emission.UnitProcessIdentifier = ParseColumn<string>(parser, numOfLines, ProcessIdCsvHeader, parserError);
                    emission.EmissionUnitIdentifier = ParseColumn<string>(parser, numOfLines, EmissionUnitIdCsvHeader, parserError);
                    emission.PollutantCode = ParseColumn<string>(parser, numOfLines, PollutantCodeCsvHeader, parserError);
                    emission.CalculationMethodCode = ParseColumn<string>(parser, numOfLines, CalcMethodCsvHeader, parserError);
                    emission.Factor = ParseColumn<decimal?>(parser, numOfLines, EmissionFactorCsvHeader, parserError);
                    emission.FactorDenomenatorUomCode = ParseColumn<string>(parser, numOfLines, EmissionFactorUnitCsvHeader, parserError);
                    emission.TotalEmissions = ParseColumn<decimal?>(parser, numOfLines, EmissionQtyCsvHeader, parserError);
                    emission.Comment = ParseColumn<string>(parser, numOfLines, CommentsCsvHdr, parserError);
                    
                    emissions.Add(emission);
                }
            }

            return emissions;
        }

        /// <summary>
        /// Every column goes through here so that a bad cell becomes a line error tagged with the
        /// column name plus a default value, while the rest of the row and file keep parsing.
        /// </summary>
        private T ParseColumn<T>(EltatraCsvParser parser, long currentLineNum, string columnName, CsvParserError parserErr)
        {
            try
            {
                // Decimal columns go through double.TryParse. A blank cell gives null, and text
                // that TryParse rejects is recorded as a line error. Passing through double can
                // also drop precision beyond about 15 significant digits.
                if (typeof(T) == typeof(decimal?))
                {
                    // Read as text first so a blank cell can be told apart from an invalid number.
                    var str = parser.GetValue<string>(columnName);
                    if (!string.IsNullOrEmpty(str))
                    {
                        var db = 0.0;
                        // double.TryParse without a format provider uses the current culture's
                        // number format.
                        if (!double.TryParse(str, out db))
                        {
                            throw new FormatException("Value is not a valid number.");
                        }
                        // Example: the text 12.5 parses to the double 12.5 and is converted to a
                        // decimal? of 12.5.
                        return ConversionUtility.ConvertTo<T>(db);
                    }
                    else
                    {
                        return default(T);
                    }
                }
                else
                {
                    // Strings and bools use the parser's own conversion; any failure there lands
                    // in the catch below.
                    return parser.GetValue<T>(columnName);
                }
            }
            catch (Exception ex)
            {
                parserErr.AddLineError(currentLineNum, columnName, ex.Message);
                return default(T);
            }
        }

        #endregion

        #region Model Loaders

        /// <summary>
        /// Fills the lookup objects on each process in the list; a null entry is skipped by the
        /// single-item overload.
        /// </summary>
        protected void LoadModel(List<ProcessEmission> list)
        {
            foreach (var pe in list)
            {
                LoadModel(pe);
            }
        }


        /// <summary>
        /// Resolves each stored code to its lookup object; a blank or whitespace code leaves the
        /// matching property as it was.
        /// </summary>
        protected void LoadModel(ProcessEmission process)
        {
            if (process != null)
            {
                if (!string.IsNullOrWhiteSpace(process.ValueUomCode))
                {
                    process.ParameterUom =
                        LookupUtility.Get<EpaProcessEmissionCalculationUom>(
                            process.ValueUomCode);
                }

                if (!string.IsNullOrWhiteSpace(process.ValueTypeCode))
                {
                    process.ParameterType =
                        LookupUtility.Get<EpaProcessEmissionCalculationParameterType>(
                            process.ValueTypeCode);
                }

                if (!string.IsNullOrWhiteSpace(process.MaterialTypeCode))
                {
                    process.MaterialType =
                        LookupUtility.Get<EpaProcessEmissionCalculationMaterialType>(
                            process.MaterialTypeCode);
                }

                if (!string.IsNullOrWhiteSpace(process.OperatingTypeCode))
                {
                    process.OperatingType =
                        LookupUtility.Get<EpaEmissionOperatingType>(
                            process.OperatingTypeCode);
                }
            }
        }

        /// <summary>
        /// Loads lookups and unit process details, then points every emission back at this process
        /// and copies the unit process and emission unit identifiers onto it, which the emissions
        /// CSV export reads. Those identifiers come from process.UnitProcess, so it must be set
        /// when the loop runs.
        /// </summary>
        protected void LoadCompleteModel(ProcessEmission process)
        {
            LoadModel(process);
            LoadUnitProcessDetails(process);
            foreach (var e in process.Emissions)
            {
                // Add process and Process Emission Emissions
                e.ProcessEmission = process;
                e.UnitProcessIdentifier = process.UnitProcess.Identifier;
                e.EmissionUnitIdentifier = process.UnitProcess.EmissionIdentifier;
            }
        }

        /// <summary>
        /// Always overwrites the type and operating codes, and fills only missing reported and CBI
        /// flags with false; flags already set are kept.
        /// </summary>
        protected void SetProcessEmissionDefaultValues(ProcessEmission processEmission)
        {
            processEmission.TypeCode = "A";
            processEmission.OperatingTypeCode = "R";

            if (!processEmission.IsReported.HasValue)
            {
                processEmission.IsReported = false;
            }

            if (!processEmission.IsCbi.HasValue)
            {
                processEmission.IsCbi = false;
            }
        }

        #endregion

        #region Helper Methods
        /// <summary>
        /// Checks one parsed emission row against the whole file and stored data, adding a line
        /// error for each problem rather than stopping. On success it sets ProcessEmissionId from
        /// the stored record and links ProcessEmission from the caller's list, which stays null
        /// when that list has no record with that Id.
        /// </summary>
        void ValidateAndSetEmissionForeignKeys(int lineNumber, Emission emission, int reportId, CsvParserError exception, List<Emission> emissions, List<ProcessEmission> processes)
        {
            // The count includes the row itself, so every row in a duplicated group is flagged.
            // Example: two rows with the same process, unit and pollutant each get a Duplicate
            // pollutant error.
            if (emissions.Where(x => x.UnitProcessIdentifier == emission.UnitProcessIdentifier
                && x.EmissionUnitIdentifier == emission.EmissionUnitIdentifier
                && x.PollutantCode == emission.PollutantCode).Count() > 1)
            {
                exception.AddLineError(lineNumber, "Duplicate pollutant.");
            }

            UnitProcess up = UnitProcessData.GetByIdentifierAndEmissionUnitIdentifier(emission.UnitProcessIdentifier,
                emission.EmissionUnitIdentifier, reportId);
            if (up == null || up.Id < 1)
            {
                exception.AddLineError(lineNumber,
                        string.Format("{0} or {1} is invalid.", ProcessIdCsvHeader, EmissionUnitIdCsvHeader));
            }
            else
            {
                var pe = ProcessEmissionData.GetProcessEmission(reportId, up.Id);
                if (pe == null || pe.Id <= 0)
                {
                    exception.AddLineError(lineNumber, "Process Emission record has not been created for this emission.");
                }
                else
                {
                    emission.ProcessEmissionId = pe.Id;
                    emission.ProcessEmission = processes.SingleOrDefault(x => x.Id == pe.Id);
                }
            }

            // Codes are checked only when present; a blank code raises no error here.
            if (!string.IsNullOrWhiteSpace(emission.PollutantCode)
                && LookupUtility.Get<EpaPollutant>(emission.PollutantCode) == null)
            {
                exception.AddLineError(lineNumber, PollutantCodeCsvHeader, "Invalid code.");
            }

            if (!string.IsNullOrWhiteSpace(emission.FactorDenomenatorUomCode)
                && LookupUtility.Get<EpaEmissionFactorDenomenatorUom>(emission.FactorDenomenatorUomCode) == null)
            {
                exception.AddLineError(lineNumber, EmissionFactorUnitCsvHeader, "Invalid code.");
            }

            if (!string.IsNullOrWhiteSpace(emission.CalculationMethodCode)
                && LookupUtility.Get<EpaEmissionCalculationMethod>(emission.CalculationMethodCode) == null)
            {
                exception.AddLineError(lineNumber, CalcMethodCsvHeader, "Invalid code.");
            }
        }

        /// <summary>
        /// Checks one parsed process row and, when its unit process is found, replaces the
        /// placeholder UnitProcess with the stored one and its emission unit, so the later save
        /// uses stored keys and identifiers.
        /// </summary>
        void ValidateAndSetProcessEmssionForeignKeys(int lineNumber, ProcessEmission processEmission, int reportId, CsvParserError exception, List<ProcessEmission> processes)
        {
            //check for duplicates in CSV first
            if (processes.Where(x => x.UnitProcess.Identifier == processEmission.UnitProcess.Identifier
                                     && x.UnitProcess.EmissionIdentifier == processEmission.UnitProcess.EmissionIdentifier).Count() > 1)
            {
                // The count includes the row itself, so both rows of a duplicate pair are flagged.
                exception.AddLineError(lineNumber, "Duplicate processes.");
            }

            //next get foreign key values from DB (both have to be compaired to balance out the strings)
            UnitProcess up = UnitProcessData.GetByIdentifierAndEmissionUnitIdentifier(processEmission.UnitProcess.Identifier,
                processEmission.UnitProcess.EmissionIdentifier, reportId);
            if (up == null || up.Id < 1)
            {
                exception.AddLineError(lineNumber,
                        string.Format("{0} or {1} is invalid.", ProcessIdCsvHeader, EmissionUnitIdCsvHeader));
            }
            else
            {
                processEmission.UnitProcess = up;
                processEmission.UnitProcessId = up.Id;
                // The emission identifier is then reset from the stored emission unit, so it holds
                // the database value rather than the CSV text.
                processEmission.UnitProcess.EmissionUnit = UnitProcessData.GetById<PublicEmissionUnit>(up.EmissionUnitId);
                processEmission.UnitProcess.EmissionIdentifier = processEmission.UnitProcess.EmissionUnit.Identifier;
            }

            // The Id of the process emission will be new, so set it based on the found unit process id for updates.
            var pem = ProcessEmissionData.GetProcessEmission(reportId, processEmission.UnitProcessId);
            // Only a positive stored Id is copied; otherwise the record keeps the Id it was
            // created with.
            if (pem != null && pem.Id > 0)
            {
                processEmission.Id = pem.Id;
            }

            if (!string.IsNullOrWhiteSpace(processEmission.ValueUomCode) 
                && LookupUtility.Get<EpaProcessEmissionCalculationUom>(processEmission.ValueUomCode) == null)
            {
                exception.AddLineError(lineNumber, AnnualThroughputUnitCsvHdr, "Invalid code.");
            }

            if (!string.IsNullOrWhiteSpace(processEmission.MaterialTypeCode)
                && LookupUtility.Get<EpaProcessEmissionCalculationMaterialType>(processEmission.MaterialTypeCode) == null)
            {
                exception.AddLineError(lineNumber, AnnualThroughputMaterialCsvHdr, "Invalid code.");
            }

            if (!string.IsNullOrWhiteSpace(processEmission.ValueTypeCode)
                && LookupUtility.Get<EpaProcessEmissionCalculationParameterType>(processEmission.ValueTypeCode) == null)
            {
                exception.AddLineError(lineNumber, ThroughputTypeCsvHdr, "Invalid code.");
            }
        }
        #endregion
    }
}
