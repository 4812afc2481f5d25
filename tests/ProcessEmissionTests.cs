/*
 * Integration tests for the process emission pages. StartedReport builds a small inventory in the
 * master tables, starts the facility's copy of a report and signs in a facility editor; each test
 * then drives the pages over HTTP. Results are checked by querying the report copy's p_ tables
 * through Process and Emissions, which find rows by the report's agn_rpt_id and the process
 * identifier. The import test posts a template it first downloads, so the download must succeed
 * before the upload can be built.
 */
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Text.RegularExpressions;
using Ionic.Zip;
using Xunit;

namespace Eltatra.Tests
{
    /// <summary>
    /// Tests in the same named xUnit collection run one after another rather than in parallel, so
    /// these share the report data without interleaving.
    /// </summary>
    [Collection("Report data")]
    public class ProcessEmissionTests
    {
        /// <summary>A facility editor's started report: unit EU-1 with process P1 (SCC 10200602, NOX controlled
        /// 80% by device CD-1) and P2 (no control), release point RP-1. The editor has opened the process list.</summary>
        internal static (Site Site, int Fac, int Rpt) StartedReport()
        {
            // Each insert below returns its new key, which the next insert uses to attach the
            // child row to its parent.
            int fac = Site.NewFacility("Emissions test");
            Site.Sql("UPDATE m_fac_site SET lat_meas = 40, long_meas = -80 WHERE fac_site_id = @p0", fac);
            var eu = (int)Site.Sql("INSERT INTO m_emis_unit (fac_site_id, emis_unit_iden, unit_desc, e_unit_stat_cd, unit_stat_cd_date) VALUES (@p0, 'EU-1', 'Boiler', 'OP', '2000-01-01') RETURNING emis_unit_id", fac);
            var up = (int)Site.Sql("INSERT INTO m_unit_proc (emis_unit_id, unit_proc_iden, proc_desc, e_src_class_cd) VALUES (@p0, 'P1', 'Gas', '10200602') RETURNING unit_proc_id", eu);
            Site.Sql("INSERT INTO m_unit_proc (emis_unit_id, unit_proc_iden, proc_desc, e_src_class_cd) VALUES (@p0, 'P2', 'Gas, non contrôlé', '10200602')", eu);
            // CD-1 removes 80% of NOX. It reaches P1 only through the control approach below, at
            // 100% capture and 100% effectiveness; P2 has no approach, which is what makes the two
            // processes calculate differently.
            var cd = (int)Site.Sql("INSERT INTO m_ctrl_devc (fac_site_id, ctrl_devc_iden, ctrl_devc_desc, e_ctrl_meas_cd, a_ctrl_devc_stat_cd) VALUES (@p0, 'CD-1', 'SCR', '139', 'OP') RETURNING ctrl_devc_id", fac);
            Site.Sql("INSERT INTO m_ctrl_devc_pollutant (ctrl_devc_id, e_pollutant_cd, pct_ctrl_meas_redc_efcy) VALUES (@p0, 'NOX', 80)", cd);
            var ap = (int)Site.Sql("INSERT INTO m_unit_proc_ctrl_apch (unit_proc_id, pct_ctrl_apch_cap_efcy, pct_ctrl_apch_efct, no_ctrl_ind) VALUES (@p0, 100, 100, false) RETURNING unit_proc_ctrl_apch_id", up);
            Site.Sql("INSERT INTO m_unit_proc_ctrl_devc (unit_proc_ctrl_apch_id, ctrl_devc_id, seq_num) VALUES (@p0, @p1, 1)", ap, cd);
            var rp = (int)Site.Sql("INSERT INTO m_rel_pt (fac_site_id, rel_pt_iden, rel_pt_desc, e_rel_pt_type_cd, e_rel_pt_stat_cd, fac_site_loc_ind) VALUES (@p0, 'RP-1', 'Stack', '2', 'OP', false) RETURNING rel_pt_id", fac);
            Site.Sql("INSERT INTO m_unit_proc_rel_pt (unit_proc_id, rel_pt_id, avg_pct_emis) VALUES (@p0, @p1, 100)", up, rp);
            int rpt = Site.NewReport(fac, 2025);
            // Starts the facility's copy of the report; the tests then find P1 and P2 in the p_
            // tables rather than the master ones.
            Site.Sql("SELECT p_err_code FROM p_start_pub_rpt(@p0, 1, 0)", rpt);
            // The editor's roles are tied to this facility, so only its report pages are open to
            // the client.
            var site = Site.SignedIn(Site.NewUser("Facility", fac, "FacilityEditor"));
            site.Get($"/ProcessEmission/List?reportId={rpt}&facilityId={fac}");
            return (site, fac, rpt);
        }

        /// <summary>
        /// Reads one column of a process in the report's copy, found by identifier. The LEFT JOIN
        /// still returns the process when it has no reporting period, with rp columns then coming
        /// back empty. The column text is spliced into the SQL and comes only from these tests.
        /// </summary>
        static object Process(int rpt, string iden, string column) =>
            Site.Sql($"SELECT {column} FROM p_unit_proc up JOIN p_emis_unit eu USING (emis_unit_id) JOIN p_fac_site f USING (fac_site_id) JOIN p_fac_emis_rpt r USING (fac_emis_rpt_id) LEFT JOIN p_rpt_prd rp ON rp.unit_proc_id = up.unit_proc_id WHERE r.agn_rpt_id = @p0 AND up.unit_proc_iden = @p1", rpt, iden);

        /// <summary>
        /// Joins every pollutant total of the report's copy into "CODE=total" pairs sorted by code,
        /// for example "CO=3,NOX=1". With no rows string_agg yields NULL, and any non-string result
        /// comes back as null.
        /// </summary>
        static string Emissions(int rpt) => Site.Sql("SELECT string_agg(e.e_pollutant_cd || '=' || e.total_emis, ',' ORDER BY e.e_pollutant_cd) FROM p_rpt_prd_emis e JOIN p_rpt_prd rp USING (rpt_prd_id) JOIN p_unit_proc up USING (unit_proc_id) JOIN p_emis_unit eu USING (emis_unit_id) JOIN p_fac_site f USING (fac_site_id) JOIN p_fac_emis_rpt r USING (fac_emis_rpt_id) WHERE r.agn_rpt_id = @p0", rpt) as string;

        [Fact]
        public void EditedEmissionIsSavedAndShown()
        {
            var (site, fac, rpt) = StartedReport();
            // The edit page is keyed by the reporting period id, while the query string carries
            // the process id.
            var id = (int)Process(rpt, "P1", "rp.rpt_prd_id");
            string q = $"?reportId={rpt}&facilityId={fac}&unitProcessId={(int)Process(rpt, "P1", "up.unit_proc_id")}";
            Assert.Contains("Edit Process Emission: EU-1 / P1", site.Get($"/ProcessEmission/Edit/{id}{q}"));

            // Posts one emission, CO at 1.25, for a reported period of 10 E6FT3; a successful save
            // redirects to the list.
            site.Post($"/ProcessEmission/Edit/{id}{q}", ("reportId", rpt.ToString()), ("facilityId", fac.ToString()),
                ("ProcessEmission.Id", id.ToString()), ("ProcessEmission.UnitProcessId", Process(rpt, "P1", "up.unit_proc_id").ToString()),
                ("ProcessEmission.IsReported", "true"), ("ProcessEmission.Value", "10"), ("ProcessEmission.ValueUomCode", "E6FT3"),
                ("ProcessEmission.Emissions[0].PollutantCode", "CO"), ("ProcessEmission.Emissions[0].TotalEmissions", "1.25"));

            Assert.Equal("/ProcessEmission/List", site.Path);
            // CO is the only pollutant in the copy, so the aggregate is exactly this one pair.
            Assert.Equal("CO=1.25", Emissions(rpt));
            string details = site.Get($"/ProcessEmission/Details/{id}{q}");
            Assert.Contains("<td>CO</td>", details);
            Assert.Contains("1.25", details);
        }

        [Fact]
        public void AgencyListShowsTheAgencyCopysProcessesAndTheirUnit()
        {
            var (_, fac, rpt) = StartedReport();
            // Creates the agency's own copy, which is what the agency editor's list shows.
            Site.Sql("SELECT p_err_code FROM p_start_agn_rpt(@p0, 0, 0)", rpt);
            // Sets the parameter unit on the agency copy's reporting periods so the JSON below has
            // a unit value to find.
            Site.Sql("UPDATE m_rpt_prd SET e_calc_parm_uom_cd = 'E6FT3' WHERE unit_proc_id IN (SELECT unit_proc_id FROM m_unit_proc JOIN m_emis_unit USING (emis_unit_id) JOIN m_fac_site f USING (fac_site_id) WHERE f.agn_rpt_id = @p0)", rpt);
            var site = Site.SignedIn(Site.NewUser("Agency", null, "AgencyEditor"));
            string q = $"?reportId={rpt}&facilityId={fac}";

            // The templates, which only the facility's copy fills, are the facility's.
            string page = site.Get("/ProcessEmission/List" + q), unitField = Regex.Match(page, "data-field=\"ParameterUom\\.(\\w+)\">Unit<").Groups[1].Value;
            Assert.DoesNotContain("DownloadTemplate", page);
            string json = site.Get("/ProcessEmission/Get" + q);
            Assert.Contains("\"Identifier\":\"P2\"", json);
            Assert.Contains($"\"{unitField}\":\"E6FT3\"", json);
        }

        [Fact]
        public void CalculatedEmissionsAreThroughputTimesFactorLessTheControl()
        {
            var (site, _, rpt) = StartedReport();
            // Each call asks for NOX on one process with throughput 10 E6FT3 and factor 100. The
            // totalEmissions=7 argument does not appear in any result asserted here.
            string Calc(string proc) => site.Get("/ProcessEmission/CalculateEmissions?unitProcessId=" + Process(rpt, proc, "up.unit_proc_id") +
                "&annualThroughput=10&annualThroughputUom=E6FT3&pollutantCode=NOX&emissionCalculationMethod=24&emissionFactor=100&emissionFactorUom=E6FT3&scc=10200602&totalEmissions=7");

            // 10 million cubic feet x 100 lb each = 1000 lb = 0.5 tons; the device removes 80% of P1's NOX.
            Assert.Contains("\"TotalEmissions\":0.5,", Calc("P2"));
            // 0.5 tons less P1's 80% NOX control: 0.5 x 0.2 = 0.1.
            Assert.Contains("\"TotalEmissions\":0.1,", Calc("P1"));
            // With the approach at 100% capture and 100% effectiveness, the overall figure equals
            // the device's 80%.
            Assert.Contains("\"OverallControlPercent\":80,", Calc("P1"));
        }

        [Fact]
        public void TemplateHoldsTheReportsProcesses()
        {
            var (site, _, rpt) = StartedReport();
            // The template comes back as a zip archive read from memory.
            var zip = ZipFile.Read(new MemoryStream(site.GetBytes("/ProcessEmission/DownloadTemplate?reportId=" + rpt)));

            // Names are sorted before comparing, so the order of entries in the archive does not
            // matter.
            Assert.Equal(new[] { "ProcessEmissions.csv", "Processes.csv", "ReferenceDataValues.csv" }, zip.EntryFileNames.OrderBy(n => n));
            string processes = Read(zip["Processes.csv"]);
            // The leading newline matches a data row rather than the header.
            Assert.Contains("\nEU-1,P1,", processes);
            Assert.Contains("\nEU-1,P2,", processes);
            Assert.Contains("PollutantTypes,NOX,", Read(zip["ReferenceDataValues.csv"]));
        }

        [Fact]
        public void ImportSavesAFilledTemplateAndNothingOfAFileWithErrors()
        {
            var (site, fac, rpt) = StartedReport();
            string url = $"/ProcessEmission/Import?reportId={rpt}&facilityId={fac}";
            var zip = ZipFile.Read(new MemoryStream(site.GetBytes("/ProcessEmission/DownloadTemplate?reportId=" + rpt)));
            // Fills P1's two empty columns after its identifiers with throughput 20 E6FT3, as a
            // user would in the downloaded template.
            string processes = Read(zip["Processes.csv"]).Replace("\nEU-1,P1,,,", "\nEU-1,P1,20,E6FT3,");
            const string head = "EmissionUnitId,ProcessId,PollutantCode,CalculationMethod,EmissionFactor,EmissionFactorUnit,EmissionQty,Comments\n";

            // NOX is calculated: 20 x 100 = 2000 lb = 1 ton, and the asserted total shows no
            // control taken off under method 8. CO is entered directly as 3.
            site.Post(url, Files(processes, head + "EU-1,P1,NOX,8,100,E6FT3,,\nEU-1,P1,CO,2,,,3,\n"));
            Assert.Equal("CO=3,NOX=1", Emissions(rpt));
            Assert.Equal(20.0, Process(rpt, "P1", "rp.calc_parm_val"));

            // This file has a non-numeric quantity, an unknown pollutant code and a changed
            // throughput of 30.
            string summary = site.Post(url, Files(processes.Replace(",20,", ",30,"), head + "EU-1,P1,SO2,2,,,lots,\nEU-1,P1,XYZ,2,,,1,\n"));
            Assert.Contains("<h1>Import Summary</h1>", summary);
            Assert.Matches("Line \\d, PollutantCode: Invalid code.", summary);
            Assert.Matches("Line \\d, EmissionQty: Value is not a valid number.", summary);
            // Neither the valid rows nor the new throughput of the failed file were saved.
            Assert.Equal("CO=3,NOX=1", Emissions(rpt));
            Assert.Equal(20.0, Process(rpt, "P1", "rp.calc_parm_val"));
            // The errors of the last import remain available as a downloadable report.
            Assert.Contains("PollutantCode: Invalid code.", site.Get($"/ProcessEmission/GetValidationReportDocument?facilityId={fac}&reportId={rpt}"));
        }

        static string Read(ZipEntry entry)
        {
            var ms = new MemoryStream();
            entry.Extract(ms);
            // Template contents are decoded as ASCII.
            return Encoding.ASCII.GetString(ms.ToArray());
        }

        static MultipartFormDataContent Files(string processes, string emissions)
        {
            var content = new MultipartFormDataContent();
            // The part names are the form fields the import action reads for each file.
            content.Add(new StringContent(processes), "processesCsvFile", "Processes.csv");
            content.Add(new StringContent(emissions), "processEmissionsCsvFile", "ProcessEmissions.csv");
            return content;
        }
    }
}
