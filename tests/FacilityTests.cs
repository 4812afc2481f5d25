using System;
using Xunit;

namespace Eltatra.Tests
{
    public class FacilityTests
    {
        static string Tag() => Guid.NewGuid().ToString("N").Substring(0, 8);

        [Fact]
        public void FacilityUserSeesOwnFacilitiesAndOpensAReportHome()
        {
            string tag = Tag();
            int mine = Site.NewFacility("Mine " + tag), other = Site.NewFacility("Other " + tag);
            int report = Site.NewReport(mine, 2024), otherReport = Site.NewReport(other, 2024);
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
            site.Post("/Facility/Add", ("Facility.Identifier", "ID" + tag), ("Facility.FacName", "Plant " + tag),
                ("Facility.Identifiers[0].CountyStateFips", "01001"), ("FacilityComments", ""));
            Assert.StartsWith("/Facility/Home/", site.Path);
            int id = int.Parse(site.Path.Substring("/Facility/Home/".Length));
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
            Assert.Equal(1L, Site.Sql("SELECT count(*) FROM m_fac_site WHERE fac_site_iden IN (@p0, @p1)", "ID" + tag, "X" + tag));
        }

        [Fact]
        public void FacilityUsersPageListsTheUsersOfThatFacility()
        {
            int facility = Site.NewFacility("Users " + Tag()), elsewhere = Site.NewFacility("Elsewhere " + Tag());
            string admin = Site.NewUser("Facility", facility, "FacilityAdmin"), viewer = Site.NewUser("Facility", facility, "FacilityViewer");
            string stranger = Site.NewUser("Facility", elsewhere, "FacilityAdmin");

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
            facilityViewer.Get(link);
            Assert.Equal("/Errors/AccessDenied", facilityViewer.Path);
        }
    }
}
