/*
 * Integration tests drive the web application through `Site` sessions and raw SQL to check report
 * validation, adding a process to a started report, and signing and submitting a report.
 * `NewInventory` writes a facility's inventory straight into the m_ tables and can start its
 * report with p_start_pub_rpt, after which tests find the report's rows in p_ tables by
 * agn_rpt_id. `NewSubmitter` creates a facility user with encrypted challenge answers, and
 * `Verify` has an admin session mark that user's e-signature verified. `Sign` then walks the
 * document pages in order (Start, Make, Agree, Auth, Sign), and tests assert on page text, the
 * final `site.Path` and database flags.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using Eltatra.Pdf;
using Eltatra.Service;
using Eltatra.Utility;
using Spring.Core.IO;
using Xunit;

namespace Eltatra.Tests
{
    public class SubmissionTests
    {
        /// <summary>A facility with a unit, a process releasing 100 % through a stack and a CO emission, and its
        /// report for 2012 started for the facility; unit type code as given.</summary>
        internal static (int Facility, int Report) NewInventory(string unitType, int year = 2012, bool start = true)
        {
            // The first six hex digits of a new GUID give each run a distinct facility name.
            int fac = Site.NewFacility("Plant " + Guid.NewGuid().ToString("N").Substring(0, 6));
            Site.Sql("UPDATE m_fac_site SET e_fac_site_stat_cd = 'OP', lat_meas = 33.5, long_meas = -86.8 WHERE fac_site_id = @p0", fac);
            // unitType lands in e_unit_type_cd unchecked, so passing "" yields the "Unit Type is
            // required" validation message used by the first test.
            var eu = (int)Site.Sql("INSERT INTO m_emis_unit (emis_unit_iden, unit_desc, fac_site_id, e_unit_stat_cd, e_unit_type_cd) VALUES ('EU-1', 'Boiler', @p0, 'OP', @p1) RETURNING emis_unit_id", fac, unitType);
            var rp = (int)Site.Sql("INSERT INTO m_rel_pt (fac_site_id, e_rel_pt_type_cd, e_rel_pt_stat_cd, rel_pt_desc, rel_pt_iden, fac_site_loc_ind) VALUES (@p0, '2', 'OP', 'Stack', 'RP-1', false) RETURNING rel_pt_id", fac);
            var up = (int)Site.Sql("INSERT INTO m_unit_proc (unit_proc_iden, proc_desc, emis_unit_id, e_src_class_cd) VALUES ('P-1', 'Gas firing', @p0, '10200602') RETURNING unit_proc_id", eu);
            // The process sends 100 percent of its emissions through the one release point.
            Site.Sql("INSERT INTO m_unit_proc_rel_pt (unit_proc_id, rel_pt_id, avg_pct_emis) VALUES (@p0, @p1, 100)", up, rp);
            var prd = (int)Site.Sql("INSERT INTO m_rpt_prd (unit_proc_id, e_rpt_prd_type_cd, e_emis_oper_type_cd, e_calc_parm_type_cd, e_calc_mtrl_type_cd, e_calc_parm_uom_cd, calc_parm_val) VALUES (@p0, 'A', 'R', 'I', 'NG', 'E6FT3', 50) RETURNING rpt_prd_id", up);
            Site.Sql("INSERT INTO m_rpt_prd_emis (rpt_prd_id, e_pollutant_cd, total_emis, e_emis_uom_cd, e_emis_calc_mthd_cd) VALUES (@p0, 'CO', 1.5, 'TON', '2')", prd);
            int report = Site.NewReport(fac, year);
            // With start false the caller must start the report itself, as the second-report test
            // does to control the order of two reports.
            if (start) Site.Sql("SELECT * FROM p_start_pub_rpt(@p0, 1, 0)", report);
            return (fac, report);
        }

        /// <summary>An agency admin marks the user's e-signature verified on ManageUser.</summary>
        static void Verify(string email, int facility)
        {
            // `SignedIn` with no user gives the admin session, separate from any submitter
            // session, so verifying does not sign the submitter out.
            var admin = Site.SignedIn();
            string manage = $"/User/ManageUser/{AccountTests.UserId(email)}?facilityId={facility}";
            // The ManageUser form is read from the GET page and posted back with
            // User.IsElectronicSigVerified set to true.
            admin.Post(manage, Site.Fields(admin.Get(manage), "/User/ManageUser", ("User.IsElectronicSigVerified", "true")));
        }

        /// <summary>A facility submitter whose e-signature an agency admin verified on ManageUser (unless told not), with five challenge answers "answer 1".."answer 5".</summary>
        internal static string NewSubmitter(int facility, bool verified = true)
        {
            string email = Site.NewUser("Facility", facility, "FacilitySubmitter", "FacilityEditor");
            if (verified) Verify(email, facility);
            // Questions and answers are stored TripleDES-encrypted under this key, and `Sign`'s
            // plain "answer n" is accepted only if the application matches them.
            var crypt = new EncryptionUtility { Key = "eltatra-local-token-and-answer-key" };
            // seq_num i pairs "Question i" with "answer i", the pairing `Sign` relies on to derive
            // the right answer from the question asked.
            for (int i = 1; i <= 5; i++)
                Site.Sql("INSERT INTO sec_user_answer (sec_user_id, qstn_txt, answer_txt, seq_num) SELECT sec_user_id, @p1, @p2, @p3 FROM sec_user WHERE user_name = @p0",
                    email, crypt.TripleDESEncrypt("Question " + i), crypt.TripleDESEncrypt("answer " + i), i);
            return email;
        }

        [Fact]
        public void AReportMissingARequiredValueFailsValidationAndACompleteOneIsMarkedReady()
        {
            var bad = NewInventory("");
            var site = Site.SignedIn(NewSubmitter(bad.Facility));
            string q = $"?facilityId={bad.Facility}&reportId={bad.Report}";
            // The Report page is loaded before ValidateReport, and the complete report below
            // repeats that order.
            Assert.Contains("Validate", site.Get("/Validation/Report" + q));
            string json = site.Get("/Validation/ValidateReport" + q);
            Assert.Contains("\"Message\":\"Unit Type is required\"", json);
            // A message's Context names the record type and its identifier, here the unit inserted
            // as EU-1.
            Assert.Contains("\"Context\":\"Emission Unit:EU-1\"", json);
            Assert.Contains("Unit Type is required", site.Get("/Validation/GetValidationReportDocument" + q));

            var good = NewInventory("100");
            site = Site.SignedIn(NewSubmitter(good.Facility));
            q = $"?facilityId={good.Facility}&reportId={good.Report}";
            site.Get("/Validation/Report" + q);
            // A Count of 0 in the JSON means no validation messages, the condition before
            // SetReportReady is called.
            Assert.Contains("\"Count\":0", site.Get("/Validation/ValidateReport" + q));
            site.Get("/Validation/SetReportReady" + q + "&isReady=1");
            Assert.Equal(1, Site.Sql("SELECT rpt_rdy_subm_ind FROM p_fac_emis_rpt WHERE agn_rpt_id = @p0", good.Report));
        }
        [Fact]
        public void AProcessAddedAfterTheReportStartedGetsItsEmissionEnteredAndTheReportValidates()
        {
            var r = NewInventory("100");
            var site = Site.SignedIn(NewSubmitter(r.Facility));
            string q = $"?facilityId={r.Facility}&reportId={r.Report}";
            // Copy returns, as a form value, the id of this report's row in p_{table}, reached
            // through the facility-site row joined on agn_rpt_id; it assumes one such row.
            string Copy(string table) => Site.Sql($"SELECT t.{table}_id FROM p_{table} t JOIN p_fac_site f USING (fac_site_id) JOIN p_fac_emis_rpt e USING (fac_emis_rpt_id) WHERE e.agn_rpt_id = @p0", r.Report).ToString();
            string add = "/UnitProcess/Add" + q;
            site.Post(add, Site.Fields(site.Get(add), "/UnitProcess/Add", ("Item.EmissionUnitId", Copy("emis_unit")), ("Item.Identifier", "P-2"), ("Item.Description", "Oil firing"),
                ("Item.UnitProcessClassCode.AutoComplete", "10200602"), ("Item.UnitProcessClassCode", "10200602"),
                ("Item.UnitProcessReleasePoints[0].ReleasePointId", Copy("rel_pt")), ("Item.UnitProcessReleasePoints[0].AvgPctEmission", "100")));
            // Right after the add, validation reports something against P-2, since it has no
            // emission entered yet.
            Assert.Contains("Unit Process:P-2", site.Get("/Validation/ValidateReport" + q));

            string up = Site.Sql("SELECT unit_proc_id FROM p_unit_proc WHERE unit_proc_iden = 'P-2' AND emis_unit_id = @p0", int.Parse(Copy("emis_unit"))).ToString();
            string pe = Site.Sql("SELECT rpt_prd_id FROM p_rpt_prd WHERE unit_proc_id = @p0", int.Parse(up)).ToString();
            string edit = $"/ProcessEmission/Edit/{pe}{q}&unitProcessId={up}", page = site.Get(edit);
            Assert.Contains("Reporting period start", page);
            site.Post(edit, Site.Fields(page, "/ProcessEmission/Edit", ("ProcessEmission.Duration.StartsOn", "2012-01-01"), ("ProcessEmission.Duration.EndsOn", "2012-12-31"),
                ("ProcessEmission.Value", "20"), ("ProcessEmission.ValueUomCode", "E6FT3"), ("ProcessEmission.ValueTypeCode", "I"), ("ProcessEmission.MaterialTypeCode", "NG"),
                ("ProcessEmission.Emissions[0].PollutantCode", "CO"), ("ProcessEmission.Emissions[0].CalculationMethodCode", "2"), ("ProcessEmission.Emissions[0].TotalEmissions", "2")));
            // Landing on List shows the post succeeded; a refused edit would leave the path
            // elsewhere.
            Assert.Equal("/ProcessEmission/List", site.Path);
            Assert.Contains("\"Count\":0", site.Get("/Validation/ValidateReport" + q));
        }

        /// <summary>
        /// Takes the value attribute of the first tag whose name attribute matches, requiring name
        /// to come before value, and HTML-decodes it; no match gives "".
        /// </summary>
        static string Field(string page, string name) => WebUtility.HtmlDecode(Regex.Match(page, "name=\"" + name + "\"[^>]*value=\"([^\"]*)\"").Groups[1].Value);

        /// <summary>Follows the signing pages from Start as a user would: the document (Make), Agree, Auth, then Sign with the answer
        /// (the right one when null) to the question asked, or to another one; returns the last page.</summary>
        internal static string Sign(Site site, int facility, int report, string answer = null, bool otherQuestion = false)
        {
            string start = site.Get($"/Document/Start?facilityId={facility}&reportId={report}");
            // Link finds the first href on the Start page beginning /Document/{action}, decoded so
            // &amp; becomes & in the query.
            string Link(string action) => WebUtility.HtmlDecode(Regex.Match(start, "href=\"(/Document/" + action + "[^\"]*)\"").Groups[1].Value);
            // The Make link must return bytes beginning with "%PDF", the PDF file header.
            Assert.StartsWith("%PDF", System.Text.Encoding.ASCII.GetString(site.GetBytes(Link("Make")), 0, 4));
            string agree = site.Get(Link("Agree"));
            Assert.Contains("I certify", agree);
            // One agree= parameter is added per agree checkbox value on the page, so every
            // statement is accepted.
            string auth = site.Get($"/Document/Auth?facilityId={Field(agree, "facilityId")}&reportId={Field(agree, "reportId")}" +
                string.Concat(Regex.Matches(agree, "name=\"agree\" value=\"(\\d+)\"").Cast<Match>().Select(m => "&agree=" + m.Groups[1].Value)));
            string question = Field(auth, "Question");
            // n % 5 + 1 moves to the next question cyclically: "Question 2" becomes "Question 3",
            // "Question 5" becomes "Question 1"; the default answer is then derived from the
            // changed question.
            if (otherQuestion) question = "Question " + (int.Parse(question.Substring("Question ".Length)) % 5 + 1);
            return site.Post("/Document/Sign", ("FacilityId", Field(auth, "FacilityId")), ("ReportId", Field(auth, "ReportId")), ("Question", question),
                ("Password", Site.AdminPassword), ("Answer", answer ?? "answer " + question.Substring("Question ".Length)));
        }

        [Fact]
        public void ASubmitterSignsAndSubmitsAFacilitysSecondReportAndAWrongAnswerIsRefused()
        {
            // The 2012 report is left unstarted so both reports start below in year order, making
            // 2012 the facility's second report.
            var r = NewInventory("100", 2012, false);
            int first = Site.NewReport(r.Facility, 2011);
            foreach (int report in new[] { first, r.Report }) Site.Sql("SELECT * FROM p_start_pub_rpt(@p0, 1, 0)", report);
            // Created unverified so that verification happens while the submitter is already
            // signed in.
            string email = NewSubmitter(r.Facility, false);
            var site = Site.SignedIn(email);
            // Verified while signed in, the submitter saves the profile (as the submit page asks) and stays verified.
            Verify(email, r.Facility);
            Assert.Contains("The profile was saved.", site.Post("/User/Profile", Site.Fields(site.Get("/User/Profile"), "/User/Profile")));
            // The document made for the first report is not what signing the second one signs.
            site.GetBytes($"/Document/Make?facilityId={r.Facility}&reportId={first}");
            // Signing the second report right after making the first report's document sends the
            // user back to Start and leaves the first report unsubmitted.
            site.Post("/Document/Sign", ("FacilityId", r.Facility.ToString()), ("ReportId", r.Report.ToString()), ("Question", "Question 1"), ("Password", Site.AdminPassword), ("Answer", "answer 1"));
            Assert.Equal("/Document/Start", site.Path);
            Assert.Equal(0, Site.Sql("SELECT rpt_subm_ind FROM p_fac_emis_rpt WHERE agn_rpt_id = @p0", first));
            // With submitOnSuccess=1 the request ends on the Validation/Report page rather than
            // moving on.
            site.Get($"/Validation/Report?facilityId={r.Facility}&reportId={r.Report}&submitOnSuccess=1");
            Assert.Equal("/Validation/Report", site.Path);
            // A wrong answer returns to Auth and increments failed_sec_ans_count, here from 0 to
            // 1.
            Sign(site, r.Facility, r.Report, "wrong");
            Assert.Equal("/Document/Auth", site.Path);
            Assert.Equal(1, Site.Sql("SELECT failed_sec_ans_count FROM sec_user WHERE user_name = @p0", email));
            // The right answer to another question than the one asked is refused too.
            Sign(site, r.Facility, r.Report, otherQuestion: true);
            Assert.Equal("/Document/Auth", site.Path);

            string end = Sign(site, r.Facility, r.Report);
            // The submission number is "S", fourteen digits, "-F" with word characters, then "-R"
            // and the report year 2012.
            string number = Regex.Match(end, "S\\d{14}-F\\w+-R2012").Value;
            Assert.NotEmpty(number);
            Assert.Equal(1, Site.Sql("SELECT rpt_subm_ind FROM p_fac_emis_rpt WHERE agn_rpt_id = @p0", r.Report));
            // Some file in the mail folder must name the submitter and carry a PDF part.
            Assert.Contains(Directory.GetFiles(Site.Mail), f => File.ReadAllText(f).Contains(email) && File.ReadAllText(f).Contains("application/pdf"));

            string doc = Regex.Match(end, "documentId=(\\d+)").Groups[1].Value;
            byte[] pdf = site.GetBytes("/Document/View?documentId=" + doc);
            // Four levels up from the test output folder reaches the repository root holding
            // src/App_Data.
            var cert = new FileSystemResource(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../src/App_Data/signer.p12"));
            var service = new DocumentService { PdfMaker = new PdfMaker { SignatureMaker = new PdfSignatureMaker { Cert = new SimpleCert(cert, "eltatra-signer") } } };
            Assert.True(service.VerifyPdfSignature(pdf));
            // GetPdf must return byte-for-byte the same signed document as View.
            Assert.Equal(pdf, site.GetBytes("/Report/GetPdf/" + doc));
        }
    }
}
