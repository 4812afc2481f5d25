/*
 * Checks the agency side: the home page counters, closing amendment and repudiation requests,
 * reopening a submitted report through an allowed amendment, and who may open the administration
 * menu. The helpers insert request rows straight into m_amend_rqst, ser_subm and ser_repud_rqst
 * through Site.Sql and take the new ids from RETURNING. The one exception is the amendment round
 * trip, which builds its report with SubmissionTests. Each test makes its own facility and
 * requester, but the open counts are global, so the home page test reads the database around the
 * page.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace Eltatra.Tests
{
    public class AgencyTests
    {
        /// <summary>
        /// A request is open while both its closing user and its closing date are null, and these
        /// counts are what the home page is compared with.
        /// </summary>
        const string OpenAmendments = "SELECT count(*) FROM m_amend_rqst WHERE rqst_closed_by_user_id IS NULL AND rqst_closed_date IS NULL";
        const string OpenRepudiations = "SELECT count(*) FROM ser_repud_rqst WHERE rqst_closed_by_user_id IS NULL AND rqst_closed_date IS NULL";

        static (int Report, int UserId, string Email) RequestingFacility()
        {
            // Eight hex digits of a new Guid keep facility names apart between tests and runs.
            int facility = Site.NewFacility("Requests " + Guid.NewGuid().ToString("N").Substring(0, 8));
            string email = Site.NewUser("Facility", facility, "FacilitySubmitter");
            // The tuple holds the report, the requester's sec_user id and the requester's address,
            // and the last is used later to find the mails sent to them.
            return (Site.NewReport(facility, 2022), (int)Site.Sql("SELECT sec_user_id FROM sec_user WHERE user_name = @p0", email), email);
        }

        /// <summary>
        /// The reason text is what the closing test searches for on the request pages.
        /// </summary>
        static int NewAmendment((int Report, int UserId, string Email) f, string reason) =>
            (int)Site.Sql("INSERT INTO m_amend_rqst (agn_rpt_id, rqst_by_user_id, rqst_date, rqst_reason_txt) VALUES (@p0, @p1, now(), @p2) RETURNING amend_rqst_id", f.Report, f.UserId, reason);

        static int NewRepudiation((int Report, int UserId, string Email) f)
        {
            // A repudiation request refers to a submission, so a submission with status
            // RepudiationRequested is inserted first and its returned id becomes @p0 of the second
            // insert.
            var doc = Site.Sql("INSERT INTO ser_subm (agn_rpt_id, subm_num, generated_date, subm_status, subm_by_user_id) VALUES (@p0, 'S-R', now(), 'RepudiationRequested', @p1) RETURNING ser_subm_id", f.Report, f.UserId);
            return (int)Site.Sql("INSERT INTO ser_repud_rqst (ser_subm_id, rqst_by_user_id, rqst_date, rqst_reason_txt) VALUES (@p0, @p1, now(), 'wrong file') RETURNING ser_repud_rqst_id", doc, f.UserId);
        }

        /// <summary>
        /// Reads the number inside the element with the given id, so id="pending-requests"&gt;7&lt;
        /// gives 7. A missing element leaves the group empty, and int.Parse then throws.
        /// </summary>
        static int Count(string page, string id) => int.Parse(Regex.Match(page, "id=\"" + id + "\">(\\d+)<").Groups[1].Value);

        [Fact]
        public void HomeCountsFollowTheOpenRequests()
        {
            var site = Site.SignedIn();
            var f = RequestingFacility();
            NewAmendment(f, "typo");
            NewRepudiation(f);
            // other tests may add requests meanwhile: compare with the database read around the page
            for (int attempt = 0; ; attempt++)
            {
                // Both counts are read before and after the page. If either changed in between,
                // the page may show other numbers, so the loop tries again. On attempt 3 the
                // assertions run whatever the result, which allows four reads in all.
                long amendments = (long)Site.Sql(OpenAmendments), repudiations = (long)Site.Sql(OpenRepudiations);
                string home = site.Get("/Agency/Home");
                bool same = amendments == (long)Site.Sql(OpenAmendments) && repudiations == (long)Site.Sql(OpenRepudiations);
                if (!same && attempt < 3) continue;
                Assert.Equal("/Agency/Home", site.Path);
                // Both counts include at least the rows this test inserted.
                Assert.True(amendments > 0 && repudiations > 0);
                Assert.Equal(amendments, Count(home, "pending-requests"));
                Assert.Equal(repudiations, Count(home, "pending-repudiations"));
                break;
            }
        }

        [Fact]
        public void ClosingARequestNeedsACommentAndMailsTheRequester()
        {
            var site = Site.SignedIn();
            var f = RequestingFacility();
            string reason = "amend " + Guid.NewGuid().ToString("N");
            int amendment = NewAmendment(f, reason), repudiation = NewRepudiation(f);
            Assert.Contains(reason, site.Get("/Agency/GetOpenAmendmentRequests"));
            Assert.Contains(reason, site.Get($"/Agency/ProcessRequest/{amendment}?type=amendment"));

            // A comment of only a space counts as missing: the form comes back at ProcessRequest
            // without its query string, and the request stays open with a null closing date.
            Assert.Contains("Required", site.Post($"/Agency/ProcessRequest/{amendment}?type=amendment", ("action", "deny"), ("comment", " ")));
            Assert.Equal($"/Agency/ProcessRequest/{amendment}", site.Path);
            Assert.Equal(DBNull.Value, Site.Sql("SELECT rqst_closed_date FROM m_amend_rqst WHERE amend_rqst_id = @p0", amendment));

            site.Post($"/Agency/ProcessRequest/{amendment}?type=amendment", ("action", "deny"), ("comment", "not needed"));
            Assert.Equal("/Agency/ListOpenRequests", site.Path);
            // The query returns the comment only for a closed request that is not approved, so a
            // deny that left the row open or approved it fails here.
            Assert.Equal("not needed", Site.Sql("SELECT rqst_agn_cmnt FROM m_amend_rqst WHERE amend_rqst_id = @p0 AND rqst_closed_date IS NOT NULL AND NOT rqst_appr_ind", amendment));
            Assert.DoesNotContain(reason, site.Get("/Agency/GetOpenAmendmentRequests"));

            site.Post($"/Agency/ProcessRequest/{repudiation}?type=repudiation", ("action", "allow"), ("comment", "ok"));
            // Allowing a repudiation request sets the linked submission's status to Repudiated.
            Assert.Equal("Repudiated", Site.Sql("SELECT s.subm_status FROM ser_subm s JOIN ser_repud_rqst r USING (ser_subm_id) WHERE r.ser_repud_rqst_id = @p0 AND r.rqst_closed_date IS NOT NULL", repudiation));

            // Every mail file to the requester is read, in no set order, so each expected mail is
            // found by its text alone.
            var mails = Directory.GetFiles(Site.Mail).Select(File.ReadAllText).Where(m => m.Contains("To: " + f.Email)).ToList();
            Assert.Contains(mails, m => m.Contains("amendment request was denied") && m.Contains("not needed"));
            Assert.Contains(mails, m => m.Contains("repudiation request was approved"));
        }

        [Fact]
        public void AnAllowedAmendmentReopensTheReportForTheFacilityToSubmitAgain()
        {
            var r = SubmissionTests.NewInventory("100");
            var site = Site.SignedIn(SubmissionTests.NewSubmitter(r.Facility));
            SubmissionTests.Sign(site, r.Facility, r.Report);
            string report = $"/Facility/Report/{r.Report}?facilityId={r.Facility}";
            Assert.Contains("Request an amendment", site.Get(report));
            site.Post($"/Report/Amendment/{r.Report}?facilityId={r.Facility}", ("RequestReason", "CO total was wrong"));
            // The amendment id is read back from the table, since the post's response is not used
            // to get it.
            var id = Site.Sql("SELECT amend_rqst_id FROM m_amend_rqst WHERE agn_rpt_id = @p0", r.Report);
            // The agency loads the submitted report before it allows the amendment.
            var agency = Site.SignedIn();
            agency.Post("/Report/Submissions", ("SelectedReports", r.Report.ToString()));
            // After the agency takes the report, the facility's report page shows Under Review.
            Assert.Contains("Under Review", site.Get(report));
            agency.Post($"/Agency/ProcessRequest/{id}?type=amendment", ("comment", "go ahead"), ("action", "allow"));

            // Once the amendment is allowed, the report shows Being Amended, signing again submits
            // it, and rpt_subm_ind is 1 afterwards.
            Assert.Contains("Being Amended", site.Get(report));
            Assert.Contains("was submitted", SubmissionTests.Sign(site, r.Facility, r.Report));
            Assert.Equal(1, Site.Sql("SELECT rpt_subm_ind FROM p_fac_emis_rpt WHERE agn_rpt_id = @p0", r.Report));
        }

        [Fact]
        public void AdministrationMenuIsForAgencyAdminsAndEditors()
        {
            // Site.SignedIn with no arguments gives a user whose menu holds all three
            // administration links.
            string menu = Site.SignedIn().Get("/Agency/Administration");
            Assert.Contains("href=\"/Facility/Add\"", menu);
            Assert.Contains("href=\"/Agency/ListOpenRequests\"", menu);
            Assert.Contains("href=\"/User/List\"", menu);

            // An AgencyViewer is sent to the access denied page instead.
            var viewer = Site.SignedIn(Site.NewUser("Agency", null, "AgencyViewer"));
            viewer.Get("/Agency/Administration");
            Assert.Equal("/Errors/AccessDenied", viewer.Path);
        }
    }
}
