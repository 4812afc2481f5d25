/*
 * Drives facility pages through Site as agency and facility users, and checks each result both in
 * the HTML and in the database through Site.Sql. Add and AddReport go through the real forms: they
 * fetch each page first, so the page's own fields are posted back with only the named ones
 * changed. NewFacility and NewReport set data up without the pages. Every name carries a random
 * tag, so runs against the same database do not collide.
 */
using System;
using Xunit;

namespace Eltatra.Tests
{
    public class FacilityTests
    {
        /// <summary>
        /// Eight hex characters of a new GUID, for example "3f2a9c1b", used as a suffix so
        /// identifiers and names stay unique across tests and runs.
        /// </summary>
        static string Tag() => Guid.NewGuid().ToString("N").Substring(0, 8);

        /// <summary>A facility "Plant {tag}" of the category that the agency user adds through Facility/Add; returns its id.</summary>
        static int Add(Site agency, string tag, string category)
        {
            agency.Post("/Facility/Add", Site.Fields(agency.Get("/Facility/Add"), "/Facility/Add", ("Facility.Identifier", "ID" + tag),
                ("Facility.FacName", "Plant " + tag), ("Facility.FacilityCategory", category), ("Facility.Identifiers[0].CountyStateFips", "01001")));
            // A successful add ends on /Facility/Home/{id}, so the id is the rest of the path; if
            // the post ends anywhere else, such as back on the form, the parse throws and the test
            // fails here.
            return int.Parse(agency.Path.Substring("/Facility/Home/".Length));
        }

        /// <summary>The facility's report of the year that the agency user adds through Report/Add; returns its id.</summary>
        static int AddReport(Site agency, int facility, int year)
        {
            string form = "/Report/Add?agencyFacilityId=" + facility;
            agency.Post(form, Site.Fields(agency.Get(form), form, ("repReportingYear", year.ToString())));
            return (int)Site.Sql("SELECT agn_rpt_id FROM m_agn_rpt WHERE fac_site_id = @p0 AND rpt_year = @p1", facility, year);
        }

        [Fact]
        public void FacilityUserSeesOwnFacilitiesAndOpensAReportHome()
        {
            string tag = Tag();
            int mine = Site.NewFacility("Mine " + tag), other = Site.NewFacility("Other " + tag);
            int report = Site.NewReport(mine, 2024), otherReport = Site.NewReport(other, 2024);
            // The user is bound to the first facility only, so the second facility and its report
            // are the ones it must not reach.
            var site = Site.SignedIn(Site.NewUser("Facility", mine, "FacilityEditor"));
            Assert.Equal("/Facility/List", site.Path);

            string list = site.Get("/Facility/List");
            Assert.Contains("Mine " + tag, list);
            Assert.DoesNotContain("Other " + tag, list);
            Assert.Contains($"/Facility/Report/{report}?facilityId={mine}", list);

            string home = site.Get($"/Facility/Report/{report}?facilityId={mine}");
            Assert.Contains("2024 Emissions Report: Mine " + tag, home);
            // the process-emission import comes back with reportId instead of id
            Assert.Contains("2024 Emissions Report", site.Get($"/Facility/Report?reportId={report}&facilityId={mine}"));

            site.Get($"/Facility/Report/{otherReport}?facilityId={other}");
            Assert.Equal("/Errors/AccessDenied", site.Path);
        }

        [Fact]
        public void AgencyAddsAFacilityAndSeesItsReportsOnItsHome()
        {
            string tag = Tag();
            var site = Site.SignedIn();
            int id = Add(site, tag, "");
            // The query also requires fac_site_mstr_ind, so it proves the added facility is stored
            // as a master row.
            Assert.Equal("Plant " + tag, Site.Sql("SELECT fac_site_name FROM m_fac_site WHERE fac_site_id = @p0 AND fac_site_mstr_ind", id));

            int report = Site.NewReport(id, 2023);
            string home = site.Get("/Facility/Home/" + id);
            Assert.Contains("Plant " + tag, home);
            Assert.Contains($"/Facility/Report/{report}?facilityId={id}", home);
            // after editing a report the facility comes as facilityId and id is the report
            Assert.Contains("Plant " + tag, site.Get($"/Facility/Home?facilityId={id}&id={report}"));

            // the identifier must be new, and a name is required
            Assert.Contains("Facility Identifier must be unique.", site.Post("/Facility/Add", ("Facility.Identifier", "ID" + tag),
                ("Facility.FacName", "Again"), ("Facility.Identifiers[0].CountyStateFips", "01001"), ("FacilityComments", "")));
            Assert.Contains("Required", site.Post("/Facility/Add", ("Facility.Identifier", "X" + tag), ("Facility.FacName", "")));
            Assert.Equal("/Facility/Add", site.Path);
            // A count of 1 shows that neither refused post stored a row: the "ID" identifier
            // exists once, from Add, and the "X" one not at all.
            Assert.Equal(1L, Site.Sql("SELECT count(*) FROM m_fac_site WHERE fac_site_iden IN (@p0, @p1)", "ID" + tag, "X" + tag));
        }

        [Fact]
        public void AnAddedFacilitysReportTakesProcessEmissionsAndIsValidatedWithoutALocation()
        {
            var agency = Site.SignedIn();
            int f = Add(agency, Tag(), ""), r = AddReport(agency, f, 2024);
            // The unit and process go straight into the master tables; once the import page has
            // been opened, the query on p_unit_proc by mstr_unit_proc_id finds the report's own
            // copy of that process.
            var eu = (int)Site.Sql("INSERT INTO m_emis_unit (fac_site_id, emis_unit_iden, unit_desc, e_unit_stat_cd) VALUES (@p0, 'EU-1', 'Boiler', 'OP') RETURNING emis_unit_id", f);
            Site.Sql("INSERT INTO m_unit_proc (emis_unit_id, unit_proc_iden, e_src_class_cd) VALUES (@p0, 'P1', '10200602')", eu);
            var site = Site.SignedIn(Site.NewUser("Facility", f, "FacilityEditor"));
            string q = $"?reportId={r}&facilityId={f}";
            site.Get("/Report/Start" + q);

            Assert.Contains("processesCsvFile", site.Get("/ProcessEmission/Import" + q));
            var up = (int)Site.Sql("SELECT unit_proc_id FROM p_unit_proc WHERE mstr_unit_proc_id = (SELECT unit_proc_id FROM m_unit_proc WHERE emis_unit_id = @p0)", eu);
            string edit = $"/ProcessEmission/Edit/{Site.Sql("SELECT rpt_prd_id FROM p_rpt_prd WHERE unit_proc_id = @p0", up)}{q}&unitProcessId={up}";
            site.Post(edit, Site.Fields(site.Get(edit), "/ProcessEmission/Edit", ("ProcessEmission.Value", "10"),
                ("ProcessEmission.Emissions[0].PollutantCode", "CO"), ("ProcessEmission.Emissions[0].TotalEmissions", "1.25")));
            Assert.Equal("/ProcessEmission/List", site.Path);
            Assert.Equal(1.25, Site.Sql("SELECT total_emis FROM p_rpt_prd_emis e JOIN p_rpt_prd USING (rpt_prd_id) WHERE unit_proc_id = @p0", up));

            site.Get("/Validation/Report" + q);
            // The facility was added with no status, so validation returns the missing Facility
            // Status as a JSON message.
            Assert.Contains("\"Message\":\"Facility Status is required\"", site.Get("/Validation/ValidateReport" + q));
        }

        [Fact]
        public void AgencyFindsFacilitiesByCategoryAndYearAndGeneratesTheirReports()
        {
            string tag = Tag();
            var site = Site.SignedIn();
            // Both facilities are of category SM, but only the first gets a report, for 2019,
            // marked as received, so the year filter is what leaves the second out.
            int f = Add(site, tag, "SM"), other = Add(site, Tag(), "SM");
            // the years offered are those of received reports
            Site.Sql("UPDATE m_agn_rpt SET rpt_rcvd_date = now() WHERE agn_rpt_id = @p0", AddReport(site, f, 2019));
            Assert.Contains("Find facilities", site.Get("/Agency/Administration"));

            string found = site.Get("/Facility/Search?categoryCodes=SM&years=2019");
            Assert.Contains("value=\"2019\" checked", found);
            Assert.Contains($"<a href=\"/Facility/Home/{f}\">Plant {tag}</a>", found);
            // The trailing quote keeps an id such as 12 from matching inside 123.
            Assert.DoesNotContain($"/Facility/Home/{other}\"", found);
            Assert.Contains("Plant " + tag, site.Get($"/Facility/Home/{f}"));

            string generate = site.Post("/Facility/Search", ("selectedFacilities", f.ToString()), ("selectedFacilities", other.ToString()));
            // Posting the selection returns a generate form whose field holds the chosen ids
            // joined by a comma, for example "41,42".
            Assert.Contains($"value=\"{f},{other}\"", generate);
            site.Post("/Report/Generate", Site.Fields(generate, "/Report/Generate", ("repReportingYear", "2020")));
            // Generating for 2020 creates one report for each selected facility, so the count over
            // both is 2, even though the second had no earlier report.
            Assert.Equal(2L, Site.Sql("SELECT count(*) FROM m_agn_rpt WHERE fac_site_id IN (@p0, @p1) AND rpt_year = 2020", f, other));
        }

        [Fact]
        public void FacilityUsersPageListsTheUsersOfThatFacility()
        {
            int facility = Site.NewFacility("Users " + Tag()), elsewhere = Site.NewFacility("Elsewhere " + Tag());
            string admin = Site.NewUser("Facility", facility, "FacilityAdmin"), viewer = Site.NewUser("Facility", facility, "FacilityViewer");
            string stranger = Site.NewUser("Facility", elsewhere, "FacilityAdmin");

            // The page lists the facility's users, here an admin and a viewer, and no user of
            // another facility.
            string page = Site.SignedIn().Get("/Facility/FacilityUser/" + facility);
            Assert.Contains(admin, page);
            Assert.Contains(viewer, page);
            Assert.DoesNotContain(stranger, page);

            // the facility's administrator reaches it from the facility list; its viewer may not
            string link = $"/Facility/FacilityUser/{facility}?facilityId={facility}";
            var facilityAdmin = Site.SignedIn(admin);
            Assert.Contains(link, facilityAdmin.Get("/Facility/List"));
            Assert.Contains(viewer, facilityAdmin.Get(link));
            var facilityViewer = Site.SignedIn(viewer);
            // A viewer of the same facility is sent to access denied, so belonging to the facility
            // alone does not open the page.
            facilityViewer.Get(link);
            Assert.Equal("/Errors/AccessDenied", facilityViewer.Path);
        }
    }
}
