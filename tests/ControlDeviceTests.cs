/*
 * Works the control device pages as an agency editor on a report started for the agency, and
 * checks both the pages and the m_ctrl_devc tables. Form builds the posted fields in the indexed
 * Item.Pollutants[n] shape, and the same fields serve Add with id 0 and Edit with the stored id.
 */
using Xunit;

namespace Eltatra.Tests
{
    public class ControlDeviceTests
    {
        /// <summary>
        /// Only the first pollutant's efficiency is a parameter, and the second stays at 50.
        /// </summary>
        private static (string Key, string Value)[] Form(int id, string description, string efficiency) => new[] {
            ("Item.Id", id.ToString()), ("Item.Identifier", "CD-1"), ("Item.Description", description),
            ("Item.MeasureCode", "017"), ("Item.StatusCode", "OP"),
            ("Item.Pollutants[0].Code", "CO"), ("Item.Pollutants[0].Efficency", efficiency),
            ("Item.Pollutants[1].Code", "NOX"), ("Item.Pollutants[1].Efficency", "50") };

        private static (int Facility, int Report, Site Site) AgencyReport()
        {
            int f = Site.NewFacility("CD facility"), r = Site.NewReport(f, 2025);
            // p_start_agn_rpt is run on the new report before the editor opens its control device
            // pages.
            Site.Sql("SELECT * FROM p_start_agn_rpt(@p0, 0, 0)", r);
            return (f, r, Site.SignedIn(Site.NewUser("Agency", null, "AgencyEditor")));
        }

        [Fact]
        public void AgencyEditorAddsEditsAndDeletesControlDeviceWithPollutants()
        {
            var (f, r, site) = AgencyReport();
            string q = $"?reportId={r}&facilityId={f}";

            Assert.Contains("successfully updated", site.Post("/ControlDevice/Add" + q, Form(0, "Baghouse", "90")));
            Assert.Equal("/ControlDevice/List", site.Path);
            Assert.Contains("\"CD-1\"", site.Get("/ControlDevice/GetPagedList" + q));
            // The id is found through the site row of this report, because the Add response is
            // only checked for its message.
            int id = (int)Site.Sql("SELECT ctrl_devc_id FROM m_ctrl_devc d JOIN m_fac_site s USING (fac_site_id) WHERE s.agn_rpt_id = @p0", r);
            string details = site.Get($"/ControlDevice/Details/{id}" + q);
            Assert.Contains("Baghouse", details);
            Assert.Contains("Carbon Monoxide", details);

            site.Post($"/ControlDevice/Edit/{id}" + q, Form(id, "Filter", "80"));
            Assert.Equal("Filter", Site.Sql("SELECT ctrl_devc_desc FROM m_ctrl_devc WHERE ctrl_devc_id = @p0", id));
            // The efficiency column comes back as a decimal, hence 80m.
            Assert.Equal(80m, Site.Sql("SELECT pct_ctrl_meas_redc_efcy FROM m_ctrl_devc_pollutant WHERE ctrl_devc_id = @p0 AND e_pollutant_cd = 'CO'", id));

            Assert.Contains("successfully deleted", site.Post($"/ControlDevice/Delete/{id}" + q));
            // Deleting the device leaves no pollutant rows for its id, and count(*) comes back as
            // a long, hence 0L.
            Assert.Equal(0L, Site.Sql("SELECT count(*) FROM m_ctrl_devc_pollutant WHERE ctrl_devc_id = @p0", id));
        }

        [Fact]
        public void EfficiencyAboveHundredIsRefused()
        {
            var (f, r, site) = AgencyReport();

            string page = site.Post($"/ControlDevice/Add?reportId={r}&facilityId={f}", Form(0, "Baghouse", "150"));

            // An efficiency of 150 is outside 0 to 100, so the page shows the range message and
            // nothing is saved for the report.
            Assert.Contains("must be between 0 and 100 percent", page);
            Assert.Equal(0L, Site.Sql("SELECT count(*) FROM m_ctrl_devc d JOIN m_fac_site s USING (fac_site_id) WHERE s.agn_rpt_id = @p0", r));
        }
    }
}
