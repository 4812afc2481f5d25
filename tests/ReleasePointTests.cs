/*
 * Tests of release points: a facility editor adding, editing and deleting one in a started report,
 * refusal of a point without an identifier, and the Next and Previous stepping on the details
 * page. State is arranged by SQL and checked both through pages and through the p_ report-copy and
 * m_ master tables.
 */
using System;
using System.Text.RegularExpressions;
using Xunit;

namespace Eltatra.Tests
{
    public class ReleasePointTests
    {
        /// <summary>
        /// Fields of the release point form; type, status and the location flag are fixed, and an
        /// id of 0 stands for a new point.
        /// </summary>
        private static (string Key, string Value)[] Form(int id, string identifier, string description) => new[] {
            ("CurrentReleasePoint.Id", id.ToString()), ("CurrentReleasePoint.Identifier", identifier),
            ("CurrentReleasePoint.Description", description), ("CurrentReleasePoint.TypeCode", "2"),
            ("CurrentReleasePoint.StatusCode", "OP"), ("CurrentReleasePoint.UsesFacilitySiteLocation", "false") };

        [Fact]
        public void FacilityEditorAddsEditsAndDeletesReleasePointOfReport()
        {
            int f = Site.NewFacility("RP facility"), r = Site.NewReport(f, 2025);
            // Starts the facility's copy, so the point added below lands in p_rel_pt.
            Site.Sql("SELECT * FROM p_start_pub_rpt(@p0, 1, 0)", r);
            var site = Site.SignedIn(Site.NewUser("Facility", f, "FacilityEditor"));
            string q = $"?reportId={r}&facilityId={f}";

            Assert.Contains("successfully saved", site.Post("/ReleasePoint/Add" + q, Form(0, "RP-1", "Boiler stack")));
            Assert.Equal("/ReleasePoint/List", site.Path);
            Assert.Contains("\"RP-1\"", site.Get("/ReleasePoint/GetPagedList" + q));
            // The new point's id is looked up through the copy's site and report, since the add
            // page does not return it.
            int id = (int)Site.Sql("SELECT rel_pt_id FROM p_rel_pt p JOIN p_fac_site s USING (fac_site_id) JOIN p_fac_emis_rpt e USING (fac_emis_rpt_id) WHERE e.agn_rpt_id = @p0 AND rel_pt_iden = 'RP-1'", r);
            Assert.Contains("Boiler stack", site.Get($"/ReleasePoint/Details/{id}" + q));

            Assert.Contains("successfully updated", site.Post($"/ReleasePoint/Edit/{id}" + q, Form(id, "RP-1", "Dryer stack")));
            Assert.Equal("Dryer stack", Site.Sql("SELECT rel_pt_desc FROM p_rel_pt WHERE rel_pt_id = @p0", id));

            Assert.Contains("successfully deleted", site.Post($"/ReleasePoint/Delete/{id}" + q));
            // count(*) is a bigint, hence the long literal.
            Assert.Equal(0L, Site.Sql("SELECT count(*) FROM p_rel_pt WHERE rel_pt_id = @p0", id));
        }

        [Fact]
        public void ReleasePointWithoutIdentifierIsRefused()
        {
            int f = Site.NewFacility("RP master");
            var site = Site.SignedIn(Site.NewUser("Agency", null, "AgencyEditor"));

            // With reportId=0 the add works on the master facility, whose m_rel_pt rows are then
            // counted.
            string page = site.Post($"/ReleasePoint/Add?reportId=0&facilityId={f}", Form(0, "", "No name"));

            Assert.Contains("Identifier is required.", page);
            Assert.Equal(0L, Site.Sql("SELECT count(*) FROM m_rel_pt WHERE fac_site_id = @p0", f));
        }

        [Fact]
        public void NextOnDetailsOpensNextRecordOfList()
        {
            int f = Site.NewFacility("RP toggle"), r = Site.NewReport(f, 2025);
            // Starts the agency copy; its site is the m_fac_site row that carries the report's
            // agn_rpt_id.
            Site.Sql("SELECT * FROM p_start_agn_rpt(@p0, 0, 0)", r);
            var copy = Site.Sql("SELECT fac_site_id FROM m_fac_site WHERE agn_rpt_id = @p0", r);
            var ids = new int[2];
            for (int i = 0; i < 2; i++)
                ids[i] = (int)Site.Sql("INSERT INTO m_rel_pt (fac_site_id, rel_pt_iden, rel_pt_desc, fac_site_loc_ind) VALUES (@p0, @p1, 'x', false) RETURNING rel_pt_id", copy, "TOGGLE-" + i);
            var site = Site.SignedIn();

            // The toggle post carries the list's record ids in order, which is what the details
            // page steps through.
            string first = site.Post("/ReleasePoint/Toggle", ("actionType", "details"), ("selectedRecordId", ids[0].ToString()), ("facilityId", f.ToString()),
                ("reportId", r.ToString()), ("recordId[0]", ids[0].ToString()), ("recordId[1]", ids[1].ToString()),
                ("records[0].RecordId", ids[0].ToString()), ("records[1].RecordId", ids[1].ToString()));
            Assert.Contains("TOGGLE-0", first);
            var next = Regex.Match(first, "<a href=\"([^\"]*)\" id=\"nextButton\"");
            Assert.True(next.Success);

            // The Next link is HTML-encoded and may be relative, so it is decoded and resolved
            // against the last request's address.
            string second = site.Get(new Uri(site.Last.RequestMessage.RequestUri, System.Net.WebUtility.HtmlDecode(next.Groups[1].Value)).PathAndQuery);
            Assert.Contains("<h1>Release Point TOGGLE-1</h1>", second);
            Assert.Contains("id=\"previousButton\"", second);

            // The stepping stays with its list: a record of another kind opened on its own has none.
            int unit = (int)Site.Sql("INSERT INTO m_emis_unit (fac_site_id, emis_unit_iden) VALUES (@p0, 'EU-T') RETURNING emis_unit_id", copy);
            Assert.DoesNotContain("previousButton", site.Get($"/EmissionUnit/Details/{unit}?reportId={r}&facilityId={f}"));
        }
    }
}
