/*
 * Tests of a report's life: generating and editing it, starting the facility and agency copies,
 * loading a submission and promoting it to the master, the facility section, emission totals,
 * submission history, and repudiation and amendment requests. Facility builds a master inventory
 * for each test, and Browser keeps its own cookie session without following redirects, so many
 * assertions compare the redirect address an action returns. Most checks read the database
 * directly, where m_ rows with an agn_rpt_id are the agency copy and p_ rows the facility's.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Text.RegularExpressions;
using Xunit;

namespace Eltatra.Tests
{
    /// <summary>A report's life and its facility section, totals, history and requests.</summary>
    public class ReportTests
    {
        /// <summary>A master facility with a located site, release point RP1, unit EU1 and process UP1 through RP1.</summary>
        static int Facility()
        {
            int f = Site.NewFacility("Plant " + Guid.NewGuid().ToString("N").Substring(0, 6));
            Site.Sql("UPDATE m_fac_site SET e_fac_site_stat_cd = 'OP', lat_meas = 40.1, long_meas = -75.2 WHERE fac_site_id = @p0", f);
            int rp = (int)Site.Sql("INSERT INTO m_rel_pt (fac_site_id, rel_pt_iden, rel_pt_desc, e_rel_pt_type_cd, e_rel_pt_stat_cd, fac_site_loc_ind) VALUES (@p0, 'RP1', 'Stack', '2', 'OP', false) RETURNING rel_pt_id", f);
            // Uses the lowest unit type code so the unit has some valid type.
            int eu = (int)Site.Sql("INSERT INTO m_emis_unit (fac_site_id, emis_unit_iden, unit_desc, e_unit_stat_cd, e_unit_type_cd) VALUES (@p0, 'EU1', 'Boiler', 'OP', (SELECT min(e_unit_type_cd) FROM e_unit_type)) RETURNING emis_unit_id", f);
            int up = (int)Site.Sql("INSERT INTO m_unit_proc (emis_unit_id, unit_proc_iden, e_src_class_cd) VALUES (@p0, 'UP1', '10200602') RETURNING unit_proc_id", eu);
            Site.Sql("INSERT INTO m_unit_proc_rel_pt (unit_proc_id, rel_pt_id, avg_pct_emis) VALUES (@p0, @p1, 100)", up, rp);
            // Gives UP1 a reporting period with a parameter value of 50.
            Site.Sql("INSERT INTO m_rpt_prd (unit_proc_id, e_rpt_prd_type_cd, e_emis_oper_type_cd, calc_parm_val) VALUES (@p0, 'A', 'R', 50)", up);
            return f;
        }

        static object Scalar(string sql, params object[] values) { return Site.Sql(sql, values); }

        /// <summary>A signed-in client that does not follow redirects: the Facility pages they lead to are not tested here.</summary>
        class Browser
        {
            /// <summary>
            /// Each Browser has its own cookie container and so its own signed-in session.
            /// </summary>
            readonly HttpClient client = new HttpClient(new HttpClientHandler { CookieContainer = new CookieContainer(), AllowAutoRedirect = false }) { BaseAddress = new Uri(Site.Url) };

            /// <summary>
            /// Signs in at construction; every account, new users included, uses
            /// Site.AdminPassword.
            /// </summary>
            public Browser(string email = Site.Admin) { Go("/Account/Login", ("EmailAddress", email), ("Password", Site.AdminPassword)); }

            public HttpResponseMessage Send(string path, (string Key, string Value)[] form)
            {
                var fields = new List<KeyValuePair<string, string>>();
                foreach (var f in form) fields.Add(new KeyValuePair<string, string>(f.Key, f.Value));
                // An empty form means GET, anything else a url-encoded POST; the call blocks on
                // the result.
                return (form.Length == 0 ? client.GetAsync(path) : client.PostAsync(path, new FormUrlEncodedContent(fields))).Result;
            }

            /// <summary>GET, or POST the form: the redirect address (path and query), else the page.</summary>
            public string Go(string path, params (string Key, string Value)[] form)
            {
                var r = Send(path, form);
                return r.Headers.Location != null ? r.Headers.Location.OriginalString : r.Content.ReadAsStringAsync().Result;
            }

            /// <summary>
            /// Reads the body as raw bytes and decodes them as UTF-8.
            /// </summary>
            public string Bytes(string path) { return Encoding.UTF8.GetString(Send(path, new (string, string)[0]).Content.ReadAsByteArrayAsync().Result); }
        }

        [Fact]
        public void GeneratedReportShowsOnTheFacilityOnce()
        {
            int f = Site.NewFacility("Generated");
            var b = new Browser();
            // Generating a report for the selected facility redirects to the agency home.
            Assert.Equal("/Agency", b.Go("/Report/Generate", ("selectedFacilities", f.ToString()), ("repPublished", "true"), ("repReportingYear", "2031"), ("repDueDate", "2032-04-15")));
            Assert.Contains("\"Number\":2031", b.Go("/Report/GetFacilityAgencyReports/" + f));

            // Adding the same year again for this facility still leaves a single report row.
            Assert.Equal("/Facility/Home/" + f, b.Go("/Report/Add?agencyFacilityId=" + f, ("agencyFacilityId", f.ToString()), ("repPublished", "true"), ("repReportingYear", "2031"), ("repDueDate", "2032-04-15")));
            Assert.Equal(1L, Scalar("SELECT count(*) FROM m_agn_rpt WHERE fac_site_id = @p0", f));

            int r = (int)Scalar("SELECT agn_rpt_id FROM m_agn_rpt WHERE fac_site_id = @p0", f);
            string edit = $"/Report/Edit?agencyFacilityId={f}&reportId={r}";
            Assert.Contains("2032-04-15", b.Go(edit));
            // Saving the edit redirects to the facility home of the report.
            Assert.Equal($"/Facility/Home/{r}?facilityId={f}", b.Go(edit, ("Id", r.ToString()), ("FacilityId", f.ToString()), ("Number", "2031"),
                ("StartDate", "2031-01-01"), ("EndDate", "2031-12-31"), ("DueDate", "2032-05-01"), ("IsPublished", "0")));
            // The new due date replaced the one given when the report was generated.
            Assert.Equal(new DateTime(2032, 5, 1), Scalar("SELECT rpt_due_date FROM m_agn_rpt WHERE agn_rpt_id = @p0", r));
            // The form's "0" unpublished the report.
            Assert.Equal(0, Scalar("SELECT published_ind FROM m_agn_rpt WHERE agn_rpt_id = @p0", r));
        }

        /// <summary>The agency's report home offers Start until the agency copy exists, whoever else started, and its links after.</summary>
        [Fact]
        public void StartedReportCopiesTheMasterInventory()
        {
            // agencyOnly is never started by the facility.
            int f = Facility(), r = Site.NewReport(f, 2031), agencyOnly = Site.NewReport(f, 2032);
            string home = $"/Facility/Report/{r}?facilityId={f}";
            // Starting as the facility editor redirects to the report home and creates the
            // facility copy with RP1.
            Assert.Equal(home, new Browser(Site.NewUser("Facility", f, "FacilityEditor")).Go($"/Report/Start?reportId={r}&facilityId={f}"));
            Assert.Equal(1L, Scalar("SELECT count(*) FROM p_rel_pt p JOIN p_fac_site s USING (fac_site_id) JOIN p_fac_emis_rpt e USING (fac_emis_rpt_id) WHERE e.agn_rpt_id = @p0", r));

            var b = new Browser();
            Assert.DoesNotContain("report-parts", b.Go(home));
            // The agency's own start copies the master inventory into rows that point back to
            // their master rows.
            Assert.Equal($"/Facility/Home/{r}?facilityId={f}", b.Go($"/Report/Start?reportId={r}&facilityId={f}"));
            Assert.Equal(1L, Scalar("SELECT count(*) FROM m_rel_pt p JOIN m_fac_site s USING (fac_site_id) WHERE s.agn_rpt_id = @p0 AND p.mstr_rel_pt_id IS NOT NULL", r));
            Assert.Equal(1L, Scalar("SELECT count(*) FROM m_emis_unit e JOIN m_fac_site s USING (fac_site_id) WHERE s.agn_rpt_id = @p0 AND e.mstr_emis_unit_id IS NOT NULL", r));
            string page = b.Go(home);
            // Each link after the report-parts marker must answer 200; since redirects are not
            // followed, one that redirects fails here.
            foreach (Match link in Regex.Matches(page.Substring(page.IndexOf("report-parts")), "href=\"([^\"]+)\""))
                Assert.Equal(HttpStatusCode.OK, b.Send(WebUtility.HtmlDecode(link.Groups[1].Value), new (string, string)[0]).StatusCode);

            // The agency copy alone is enough to show the report parts.
            b.Go($"/Report/Start?reportId={agencyOnly}&facilityId={f}");
            Assert.Contains("report-parts", b.Go($"/Facility/Report/{agencyOnly}?facilityId={f}"));
        }

        [Fact]
        public void LoadedSubmissionShowsInTheAgencyCopyAndPromotionChangesTheMaster()
        {
            int f = Facility(), r = Site.NewReport(f, 2031);
            new Browser(Site.NewUser("Facility", f, "FacilityEditor")).Go($"/Report/Start?reportId={r}&facilityId={f}");
            // Changes the facility's copy, then marks it submitted and received.
            Site.Sql("UPDATE p_rel_pt SET rel_pt_desc = 'Stack 2' WHERE fac_site_id = (SELECT s.fac_site_id FROM p_fac_site s JOIN p_fac_emis_rpt e USING (fac_emis_rpt_id) WHERE e.agn_rpt_id = @p0)", r);
            Site.Sql("UPDATE p_fac_emis_rpt SET rpt_subm_ind = 1 WHERE agn_rpt_id = @p0", r);
            Site.Sql("UPDATE m_agn_rpt SET rpt_rcvd_date = now() WHERE agn_rpt_id = @p0", r);

            var b = new Browser();
            Assert.Contains("\"Id\":" + r + "}", b.Go("/Report/GetSubmittedReports"));
            // Loading the selected submission copies the facility's data into the agency copy
            // while the master keeps "Stack".
            Assert.Equal("/Agency", b.Go("/Report/Submissions", ("SelectedReports", r.ToString())));
            Assert.Equal("Stack 2", Scalar("SELECT p.rel_pt_desc FROM m_rel_pt p JOIN m_fac_site s USING (fac_site_id) WHERE s.agn_rpt_id = @p0", r));
            const string master = "SELECT rel_pt_desc FROM m_rel_pt WHERE fac_site_id = @p0";
            Assert.Equal("Stack", Scalar(master, f));

            // Completing the review without promotion leaves the master untouched.
            Assert.Equal($"/Facility/Home/{r}?facilityId={f}", b.Go($"/Report/ReviewComplete?reportId={r}&facilityId={f}&promote=false"));
            Assert.Equal("Stack", Scalar(master, f));
            // Only an agency editor is offered the reset, which only an editor may do.
            Assert.Contains("ResetToUnderReview", b.Go($"/Facility/Report/{r}?facilityId={f}"));
            Assert.DoesNotContain("ResetToUnderReview", new Browser(Site.NewUser("Agency", null, "AgencyAcceptor")).Go($"/Facility/Report/{r}?facilityId={f}"));
            Assert.Equal($"/Facility/Report/{r}?facilityId={f}", b.Go($"/Report/ResetToUnderReview?reportId={r}&facilityId={f}"));
            // Resetting to under review clears the completion date.
            Assert.Equal(DBNull.Value, Scalar("SELECT rpt_complete_date FROM m_agn_rpt WHERE agn_rpt_id = @p0", r));

            // Completing with promotion writes the agency copy's description into the master and
            // sets the completion date.
            b.Go($"/Report/ReviewComplete?reportId={r}&facilityId={f}&promote=true");
            Assert.Equal("Stack 2", Scalar(master, f));
            Assert.NotEqual(DBNull.Value, Scalar("SELECT rpt_complete_date FROM m_agn_rpt WHERE agn_rpt_id = @p0", r));
        }

        /// <summary>
        /// Facility section form for the agency copy of the site. Only the emissions contact is
        /// given a name and a contact method; the permit and compliance contacts carry just their
        /// type.
        /// </summary>
        static (string, string)[] FacilityForm(int copy, int r, string name)
        {
            return new[] { ("Facility.Id", copy.ToString()), ("Facility.ReportId", r.ToString()), ("Facility.IsMaster", "False"), ("Facility.FacName", name),
                ("Facility.SiteAddress.StreetLine1", "1 Main St"), ("Facility.SiteAddress.City", "Dover"), ("Facility.SiteAddress.State", "DE"), ("Facility.SiteAddress.Zip", "19901"),
                ("EmissionContact.Person.Type", "Emissions"), ("EmissionContact.Person.Name", "Jane Roe"),
                ("EmissionContact.Contacts[0].Type", "Phone"), ("EmissionContact.Contacts[0].Value", "555-0100"),
                ("PermitContact.Person.Type", "Permit"), ("ComplianceContact.Person.Type", "Compliance") };
        }

        [Fact]
        public void FacilitySectionIsSavedAndShownAndNeedsItsName()
        {
            int f = Facility(), r = Site.NewReport(f, 2031);
            var b = new Browser();
            b.Go($"/Report/Start?reportId={r}&facilityId={f}");
            int copy = (int)Scalar("SELECT fac_site_id FROM m_fac_site WHERE agn_rpt_id = @p0", r);
            string form = $"/Report/ManageFacility/{r}?facilityId={f}";
            Assert.Contains("Facility.FacName", b.Go(form));

            // An empty facility name is refused on the page, not redirected.
            Assert.Contains("Facility name is required.", b.Go(form, FacilityForm(copy, r, "")));
            Assert.Equal($"/Facility/Report/{r}?facilityId={f}", b.Go(form, FacilityForm(copy, r, "Renamed Plant")));
            string page = b.Go($"/Report/Facility/{r}?facilityId={f}");
            Assert.Contains("Renamed Plant", page);
            Assert.Contains("Dover", page);
            Assert.Contains("555-0100", page);

            // Once a contact has no contact method, the page adds a blank row, and re-saving it as rendered is refused beside its value.
            b.Go(form, Site.Fields(b.Go(form), "/Report/ManageFacility", ("PermitContact.Person.Name", "Joe Permit")));
            string again = b.Go(form, Site.Fields(b.Go(form), "/Report/ManageFacility"));
            Assert.Matches("name=\"PermitContact.Contacts\\[0\\].Value\"[^>]*/> <span class=\"field-validation-error\"[^>]*>This field is required.", again);
        }

        [Fact]
        public void TotalsAddUpTheReportsEmissions()
        {
            int f = Facility(), r = Site.NewReport(f, 2031);
            var b = new Browser();
            b.Go($"/Report/Start?reportId={r}&facilityId={f}");
            // Adds three emissions to the agency copy's reporting period: CO 10.5 + 4.25 = 14.75
            // and NOX 2.0, which the page shows as 2.
            Site.Sql(@"INSERT INTO m_rpt_prd_emis (rpt_prd_id, e_pollutant_cd, total_emis) SELECT rp.rpt_prd_id, x.c, x.v FROM m_rpt_prd rp
                JOIN m_unit_proc up USING (unit_proc_id) JOIN m_emis_unit eu USING (emis_unit_id) JOIN m_fac_site s ON s.fac_site_id = eu.fac_site_id,
                (VALUES ('CO', 10.5), ('CO', 4.25), ('NOX', 2.0)) x(c, v) WHERE s.agn_rpt_id = @p0", r);
            string facility = b.Go($"/Report/TotalEmissionsReport?type=Facility&reportId={r}&facilityId={f}");
            // The facility totals sum the two CO rows.
            Assert.Contains("<td>14.75</td>", facility);
            Assert.Contains("<td>2</td>", facility);
            Assert.Contains("<td>EU1</td>", b.Go($"/Report/TotalEmissionsReport?type=EmissionUnit&reportId={r}&facilityId={f}"));
        }

        static int Submission(int r)
        {
            // Stores a submission holding only unsigned content and returns its id.
            return (int)Site.Sql(@"INSERT INTO ser_subm (agn_rpt_id, subm_num, doc_name, doc_cont_type, unsigned_cont, generated_date, signed_date, subm_status, subm_by_user_id)
                VALUES (@p0, @p1, 'r.pdf', 'application/pdf', @p2, now(), now(), 'Submitted', 1) RETURNING ser_subm_id", r, "S-" + r, Encoding.UTF8.GetBytes("%PDF-unsigned"));
        }

        [Fact]
        public void HistoryListsSubmissionsAndGivesTheirPdf()
        {
            int f = Facility(), r = Site.NewReport(f, 2031), doc = Submission(r);
            var b = new Browser();
            Assert.Contains("S-" + r, b.Go($"/Report/GetSubmissionDocumentHistory/{r}"));
            // Without a signed copy the unsigned content is served.
            Assert.Equal("%PDF-unsigned", b.Bytes("/Report/GetPdf/" + doc));
            Site.Sql("INSERT INTO ser_cor (ser_subm_id, cor_cont, create_date, created_by_user_id) VALUES (@p0, @p1, now(), 1)", doc, Encoding.UTF8.GetBytes("%PDF-signed"));
            // Once a ser_cor row exists for the submission, its content is served instead.
            Assert.Equal("%PDF-signed", b.Bytes("/Report/GetPdf/" + doc));
            // These signed bytes are reported with an invalid signature.
            Assert.Contains("\"SignatureValid\":false", b.Go($"/Report/GetSubmissionDocumentHistory/{r}"));
        }

        [Fact]
        public void RepudiationNeedsAReasonAndReachesTheAgency()
        {
            int f = Facility(), r = Site.NewReport(f, 2031), doc = Submission(r);
            var facility = new Browser(Site.NewUser("Facility", f, "FacilityEditor"));
            facility.Go($"/Report/Start?reportId={r}&facilityId={f}");
            string form = $"/Report/Repudiate?Id={doc}&reportId={r}&facilityId={f}";
            // An empty reason is refused and the submission's status is unchanged.
            Assert.Contains("This field is required.", facility.Go(form, ("RequestReason", "")));
            Assert.Equal("Submitted", Scalar("SELECT subm_status FROM ser_subm WHERE ser_subm_id = @p0", doc));

            string reason = "Wrong numbers " + r;
            // A reasoned request redirects to the report history and marks the submission as
            // requested.
            Assert.Equal($"/Report/History/{r}?facilityId={f}", facility.Go(form, ("RequestReason", reason)));
            Assert.Equal("RepudiationRequested", Scalar("SELECT subm_status FROM ser_subm WHERE ser_subm_id = @p0", doc));
            var agency = new Browser();
            Assert.Contains(reason, agency.Go("/Agency/GetOpenRepudiations"));

            // The facility editor is sent to access denied for the agency's repudiation action.
            Assert.Equal("/Errors/AccessDenied", facility.Go($"/Report/AgencyRepudiate/{doc}?facilityId={f}", ("Id", doc.ToString())));
            Assert.Contains("Submission Repudiated.", agency.Go($"/Report/AgencyRepudiate/{doc}?facilityId={f}", ("Id", doc.ToString())));
            Assert.Equal("Repudiated", Scalar("SELECT subm_status FROM ser_subm WHERE ser_subm_id = @p0", doc));
        }

        [Fact]
        public void AmendmentNeedsAReasonAndReachesTheAgency()
        {
            int f = Facility(), r = Site.NewReport(f, 2031);
            var facility = new Browser(Site.NewUser("Facility", f, "FacilityEditor"));
            facility.Go($"/Report/Start?reportId={r}&facilityId={f}");
            string form = $"/Report/Amendment/{r}?facilityId={f}";
            // A reason of only whitespace counts as missing, and no request row is written.
            Assert.Contains("This field is required.", facility.Go(form, ("RequestReason", " ")));
            Assert.Equal(0L, Scalar("SELECT count(*) FROM m_amend_rqst WHERE agn_rpt_id = @p0", r));

            string reason = "Missed a boiler " + r;
            Assert.Equal($"/Facility/Report/{r}?facilityId={f}", facility.Go(form, ("RequestReason", reason)));
            Assert.Contains(reason, new Browser().Go("/Agency/GetOpenAmendmentRequests"));
        }
    }
}
