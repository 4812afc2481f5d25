using System;
using System.IO;
using System.Linq;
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
            int fac = Site.NewFacility("Plant " + Guid.NewGuid().ToString("N").Substring(0, 6));
            Site.Sql("UPDATE m_fac_site SET e_fac_site_stat_cd = 'OP', lat_meas = 33.5, long_meas = -86.8 WHERE fac_site_id = @p0", fac);
            var eu = (int)Site.Sql("INSERT INTO m_emis_unit (emis_unit_iden, unit_desc, fac_site_id, e_unit_stat_cd, e_unit_type_cd) VALUES ('EU-1', 'Boiler', @p0, 'OP', @p1) RETURNING emis_unit_id", fac, unitType);
            var rp = (int)Site.Sql("INSERT INTO m_rel_pt (fac_site_id, e_rel_pt_type_cd, e_rel_pt_stat_cd, rel_pt_desc, rel_pt_iden, fac_site_loc_ind) VALUES (@p0, '2', 'OP', 'Stack', 'RP-1', false) RETURNING rel_pt_id", fac);
            var up = (int)Site.Sql("INSERT INTO m_unit_proc (unit_proc_iden, proc_desc, emis_unit_id, e_src_class_cd) VALUES ('P-1', 'Gas firing', @p0, '10200602') RETURNING unit_proc_id", eu);
            Site.Sql("INSERT INTO m_unit_proc_rel_pt (unit_proc_id, rel_pt_id, avg_pct_emis) VALUES (@p0, @p1, 100)", up, rp);
            var prd = (int)Site.Sql("INSERT INTO m_rpt_prd (unit_proc_id, e_rpt_prd_type_cd, e_emis_oper_type_cd, e_calc_parm_type_cd, e_calc_mtrl_type_cd, e_calc_parm_uom_cd, calc_parm_val) VALUES (@p0, 'A', 'R', 'I', 'NG', 'E6FT3', 50) RETURNING rpt_prd_id", up);
            Site.Sql("INSERT INTO m_rpt_prd_emis (rpt_prd_id, e_pollutant_cd, total_emis, e_emis_uom_cd, e_emis_calc_mthd_cd) VALUES (@p0, 'CO', 1.5, 'TON', '2')", prd);
            int report = Site.NewReport(fac, year);
            if (start) Site.Sql("SELECT * FROM p_start_pub_rpt(@p0, 1, 0)", report);
            return (fac, report);
        }

        /// <summary>A facility submitter with a verified e-signature and five challenge answers "answer 1".."answer 5".</summary>
        static string NewSubmitter(int facility)
        {
            string email = Site.NewUser("Facility", facility, "FacilitySubmitter", "FacilityEditor");
            Site.Sql("UPDATE sec_user SET verf_elec_sig_ind = true, user_full_name = 'Sam Signer' WHERE user_name = @p0", email);
            var crypt = new EncryptionUtility { Key = "eltatra-local-token-and-answer-key" };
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
            Assert.Contains("Validate", site.Get("/Validation/Report" + q));
            string json = site.Get("/Validation/ValidateReport" + q);
            Assert.Contains("\"Message\":\"Unit Type is required\"", json);
            Assert.Contains("\"Context\":\"Emission Unit:EU-1\"", json);
            Assert.Contains("Unit Type is required", site.Get("/Validation/GetValidationReportDocument" + q));

            var good = NewInventory("100");
            site = Site.SignedIn(NewSubmitter(good.Facility));
            q = $"?facilityId={good.Facility}&reportId={good.Report}";
            site.Get("/Validation/Report" + q);
            Assert.Contains("\"Count\":0", site.Get("/Validation/ValidateReport" + q));
            site.Get("/Validation/SetReportReady" + q + "&isReady=1");
            Assert.Equal(1, Site.Sql("SELECT rpt_rdy_subm_ind FROM p_fac_emis_rpt WHERE agn_rpt_id = @p0", good.Report));
        }
        /// <summary>The question the Auth page asks, and its answer.</summary>
        static (string Question, string Answer) Asked(string page)
        {
            string question = Regex.Match(page, "name=\"Question\" type=\"hidden\" value=\"([^\"]*)\"").Groups[1].Value;
            return (question, "answer " + question.Substring("Question ".Length));
        }

        [Fact]
        public void ASubmitterSignsAndSubmitsAReportAndAWrongAnswerIsRefused()
        {
            var r = NewInventory("100");
            string email = NewSubmitter(r.Facility);
            var site = Site.SignedIn(email);
            string q = $"?facilityId={r.Facility}&reportId={r.Report}";
            site.Get("/Validation/Report" + q + "&submitOnSuccess=1");
            Assert.Contains("Agree", site.Get("/Document/Start" + q));
            Assert.StartsWith("%PDF", System.Text.Encoding.ASCII.GetString(site.GetBytes("/Document/Make" + q), 0, 4));
            Assert.Contains("I certify", site.Get("/Document/Agree" + q));

            var asked = Asked(site.Get("/Document/Auth" + q));
            site.Post("/Document/Sign", ("FacilityId", r.Facility.ToString()), ("ReportId", r.Report.ToString()),
                ("Password", Site.AdminPassword), ("Question", asked.Question), ("Answer", "wrong"));
            Assert.Equal("/Document/Auth", site.Path);
            Assert.Equal(1, Site.Sql("SELECT failed_sec_ans_count FROM sec_user WHERE user_name = @p0", email));

            asked = Asked(site.Get("/Document/Auth" + q));
            string end = site.Post("/Document/Sign", ("FacilityId", r.Facility.ToString()), ("ReportId", r.Report.ToString()),
                ("Password", Site.AdminPassword), ("Question", asked.Question), ("Answer", asked.Answer));
            string number = Regex.Match(end, "S\\d{14}-F\\w+-R2012").Value;
            Assert.NotEmpty(number);
            Assert.Equal(1, Site.Sql("SELECT rpt_subm_ind FROM p_fac_emis_rpt WHERE agn_rpt_id = @p0", r.Report));
            Assert.Contains(Directory.GetFiles(Site.Mail), f => File.ReadAllText(f).Contains(email) && File.ReadAllText(f).Contains("application/pdf"));

            var doc = Site.Sql("SELECT ser_subm_id FROM ser_subm WHERE subm_num = @p0", number);
            byte[] pdf = site.GetBytes("/Document/View?documentId=" + doc);
            var cert = new FileSystemResource(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../src/App_Data/signer.p12"));
            var service = new DocumentService { PdfMaker = new PdfMaker { SignatureMaker = new PdfSignatureMaker { Cert = new SimpleCert(cert, "eltatra-signer") } } };
            Assert.True(service.VerifyPdfSignature(pdf));
            Assert.Equal(pdf, site.GetBytes("/Report/GetPdf/" + doc));
        }
    }
}
