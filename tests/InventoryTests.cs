/*
 * Tests emission units and unit processes on a report that has been started on both the agency and
 * the facility side. StartedReport returns both copies of the facility, so the checks can look at
 * m_ tables for agency edits and at p_ tables for facility edits. ProcessFixture adds a unit,
 * release points and a control device, and supplies a Form builder for posting processes.
 */
using System;
using Xunit;

namespace Eltatra.Tests
{
    /// <summary>Emission units and unit processes of a started report.</summary>
    public class InventoryTests
    {
        // A started report of a new facility; returns (master facility, report, agency copy, facility copy).
        private static (int Fac, int Rpt, int AgnFac, int PubFac) StartedReport()
        {
            int fac = Site.NewFacility("Inventory " + Guid.NewGuid().ToString("N").Substring(0, 6));
            int rpt = Site.NewReport(fac, 2025);
            // Both start functions are called with the report id and the literals as they stand;
            // afterwards the agency copy is found in m_fac_site by agn_rpt_id, and the facility
            // copy in p_fac_site through p_fac_emis_rpt.
            Site.Sql("SELECT * FROM p_start_agn_rpt(@p0, 0, 0)", rpt);
            Site.Sql("SELECT * FROM p_start_pub_rpt(@p0, 1, 0)", rpt);
            int agn = (int)Site.Sql("SELECT fac_site_id FROM m_fac_site WHERE agn_rpt_id = @p0", rpt);
            int pub = (int)Site.Sql("SELECT f.fac_site_id FROM p_fac_site f JOIN p_fac_emis_rpt e USING (fac_emis_rpt_id) WHERE e.agn_rpt_id = @p0", rpt);
            return (fac, rpt, agn, pub);
        }

        [Fact]
        public void FacilityEditorAddsEditsAndDeletesAnEmissionUnit()
        {
            var r = StartedReport();
            // A custom field for emission units is created so that the form can post a value for
            // it, which the details page must then show.
            int field = (int)Site.Sql("INSERT INTO a_cstm_fld (fld_label, fld_ent_type, fld_ctrl_type, m_fld_style, p_fld_style, seq_num) VALUES ('Permit', 'EmissionUnit', 'String', 'Optional', 'Optional', 9) RETURNING a_cstm_fld_id");
            var site = Site.SignedIn(Site.NewUser("Facility", r.Fac, "FacilityEditor"));
            string q = $"?facilityId={r.Fac}&reportId={r.Rpt}";
            // The permit value embeds the new field's id, for example "PN-57", so it is unique and
            // cannot match text left by another test.
            string permit = "PN-" + field;

            // Posted to Add with id 0; the regulation program and the custom field go in as
            // indexed list entries.
            site.Post("/EmissionUnit/Add/0" + q, ("Item.Id", "0"), ("ReportId", r.Rpt.ToString()), ("FacilityId", r.Fac.ToString()),
                ("Item.Identifier", "EU-7"), ("Item.Description", "Boiler"), ("Item.TypeCode", "100"), ("Item.StatusCode", "OP"),
                ("Item.DesignCapacity", "12.5"), ("Item.UomCode", "MW"), ("Item.RegulationPrograms[0].ProgramCode", "NSPS"), ("CustomFields[0].Field.Id", field.ToString()), ("CustomFields[0].Value.FieldValue.Value", permit));
            Assert.Equal("/EmissionUnit/List", site.Path);
            Assert.Contains("EU-7", site.Get("/EmissionUnit/GetPagedList" + q));
            // The facility editor's new unit is stored under the facility copy PubFac.
            int id = (int)Site.Sql("SELECT emis_unit_id FROM p_emis_unit WHERE fac_site_id = @p0", r.PubFac);
            string details = site.Get($"/EmissionUnit/Details/{id}" + q);
            foreach (var text in new[] { "Boiler", "12.5 MW", "NSPS", permit }) Assert.Contains(text, details);

            // The edit posts only the identifier, the description and one program; the checks
            // below show the program list is replaced, with TITLEV in and NSPS gone, rather than
            // added to.
            string saved = site.Post($"/EmissionUnit/Edit/{id}" + q, ("Item.Id", id.ToString()), ("ReportId", r.Rpt.ToString()), ("FacilityId", r.Fac.ToString()),
                ("Item.Identifier", "EU-7"), ("Item.Description", "Big boiler"), ("Item.RegulationPrograms[0].ProgramCode", "TITLEV"));
            Assert.Contains("successfully updated", saved);
            details = site.Get($"/EmissionUnit/Details/{id}" + q);
            Assert.Contains("Big boiler", details);
            Assert.Contains("TITLEV", details);
            Assert.DoesNotContain("NSPS", details);

            Assert.Contains("successfully deleted", site.Post($"/EmissionUnit/Delete/{id}" + q));
            Assert.Equal(0L, Site.Sql("SELECT count(*) FROM p_emis_unit WHERE fac_site_id = @p0", r.PubFac));
        }

        [Fact]
        public void EmissionUnitWithInvalidValuesIsRefused()
        {
            var r = StartedReport();
            // An agency editor with no facility, whose save would land in the agency copy; that is
            // why the count below is taken on m_emis_unit of AgnFac.
            var site = Site.SignedIn(Site.NewUser("Agency", null, "AgencyEditor"));
            // Two faults at once: an empty identifier, and 1.23456 as capacity, which has five
            // decimals where at most three are allowed; both messages must come back together.
            string page = site.Post($"/EmissionUnit/Add/0?facilityId={r.Fac}&reportId={r.Rpt}", ("Item.Id", "0"), ("ReportId", r.Rpt.ToString()),
                ("FacilityId", r.Fac.ToString()), ("Item.Identifier", ""), ("Item.TypeCode", "100"), ("Item.StatusCode", "OP"), ("Item.DesignCapacity", "1.23456"));
            Assert.Contains("The emission unit identifier is required.", page);
            Assert.Contains("The design capacity may have at most 10 digits before and 3 after the decimal point.", page);
            Assert.Equal(0L, Site.Sql("SELECT count(*) FROM m_emis_unit WHERE fac_site_id = @p0", r.AgnFac));
        }

        // An agency editor on a started report with one emission unit and two release points; Form posts a process.
        private static (Site Site, string Q, int Unit, Func<int, string, string, string, (string, string)[]> Form) ProcessFixture()
        {
            var r = StartedReport();
            // Everything the process refers to is inserted into the agency copy of the facility,
            // which is the copy the agency editor works on.
            int unit = (int)Site.Sql("INSERT INTO m_emis_unit (emis_unit_iden, fac_site_id, e_unit_type_cd, e_unit_stat_cd) VALUES ('EU-1', @p0, '100', 'OP') RETURNING emis_unit_id", r.AgnFac);
            int rp1 = (int)Site.Sql("INSERT INTO m_rel_pt (fac_site_id, rel_pt_iden, e_rel_pt_stat_cd, fac_site_loc_ind) VALUES (@p0, 'STACK-A', 'OP', false) RETURNING rel_pt_id", r.AgnFac);
            int rp2 = (int)Site.Sql("INSERT INTO m_rel_pt (fac_site_id, rel_pt_iden, e_rel_pt_stat_cd, fac_site_loc_ind) VALUES (@p0, 'STACK-B', 'OP', false) RETURNING rel_pt_id", r.AgnFac);
            // A shut-down point with no status date is simply not offered.
            Site.Sql("INSERT INTO m_rel_pt (fac_site_id, rel_pt_iden, e_rel_pt_stat_cd, fac_site_loc_ind) VALUES (@p0, 'STACK-C', 'PS', false)", r.AgnFac);
            int device = (int)Site.Sql("INSERT INTO m_ctrl_devc (fac_site_id, ctrl_devc_iden, e_ctrl_meas_cd) VALUES (@p0, 'SCR-9', '139') RETURNING ctrl_devc_id", r.AgnFac);
            var site = Site.SignedIn(Site.NewUser("Agency", null, "AgencyEditor"));
            // Form returns the fields of a process P-1 of the unit: id 0 adds, another id edits,
            // and the two percentages split its emissions between STACK-A and STACK-B.
            string q = $"?facilityId={r.Fac}&reportId={r.Rpt}";
            (string, string)[] Form(int id, string description, string pct1, string pct2) => new[] {
                ("Item.Id", id.ToString()), ("ReportId", r.Rpt.ToString()), ("FacilityId", r.Fac.ToString()), ("Item.EmissionUnitId", unit.ToString()),
                ("Item.Identifier", "P-1"), ("Item.Description", description), ("Item.UnitProcessClassCode", "10200602"),
                ("Item.UnitProcessReleasePoints[0].ReleasePointId", rp1.ToString()), ("Item.UnitProcessReleasePoints[0].AvgPctEmission", pct1),
                ("Item.UnitProcessReleasePoints[1].ReleasePointId", rp2.ToString()), ("Item.UnitProcessReleasePoints[1].AvgPctEmission", pct2),
                ("Item.ControlApproach.Description", "SCR system"), ("Item.ControlApproach.Efficency", "85"), ("Item.ControlApproach.EntityControlDevices[0].ControlDeviceId", device.ToString()) };
            return (site, q, unit, Form);
        }

        [Fact]
        public void AgencyEditorAddsEditsAndDeletesAProcessApportionedToTwoReleasePoints()
        {
            var (site, q, unit, Form) = ProcessFixture();
            // 60 plus 40 makes 100, so the add is accepted and ends on the process list.
            site.Post("/UnitProcess/Add" + q, Form(0, "Gas firing", "60", "40"));
            Assert.Equal("/UnitProcess/List", site.Path);
            Assert.Contains("P-1", site.Get("/UnitProcess/GetPagedList" + q));
            int id = (int)Site.Sql("SELECT unit_proc_id FROM m_unit_proc WHERE emis_unit_id = @p0", unit);
            string details = site.Get($"/UnitProcess/Details/{id}" + q);
            foreach (var text in new[] { "10200602", "<td>STACK-A</td><td>60</td>", "<td>STACK-B</td><td>40</td>", "SCR system", "SCR-9" }) Assert.Contains(text, details);

            // Saved through the form as the page renders it, with its blank apportionment row.
            site.Post($"/UnitProcess/Edit/{id}" + q, Site.Fields(site.Get($"/UnitProcess/Edit/{id}" + q), "/UnitProcess/Edit/", ("Item.Description", "Oil firing"),
                ("Item.UnitProcessReleasePoints[0].AvgPctEmission", "25"), ("Item.UnitProcessReleasePoints[1].AvgPctEmission", "75")));
            // With 25 and 75 summing to 100 the edit is stored, as the new description and
            // STACK-B's 75 show.
            details = site.Get($"/UnitProcess/Details/{id}" + q);
            Assert.Contains("Oil firing", details);
            Assert.Contains("<td>STACK-B</td><td>75</td>", details);

            // The unit and the release point that the process names are not deleted, so the process stays whole.
            site.Post($"/EmissionUnit/Delete/{unit}" + q);
            // The release point is taken from m_unit_proc_rel_pt, so it is surely one the process
            // uses; LIMIT 1 picks just one of the two.
            site.Post($"/ReleasePoint/Delete/{Site.Sql("SELECT rel_pt_id FROM m_unit_proc_rel_pt WHERE unit_proc_id = @p0 LIMIT 1", id)}" + q);
            Assert.Contains("<td>STACK-B</td><td>75</td>", site.Get($"/UnitProcess/Details/{id}" + q));

            Assert.Contains("successfully deleted", site.Post($"/UnitProcess/Delete/{id}" + q));
            Assert.Equal(0L, Site.Sql("SELECT count(*) FROM m_unit_proc WHERE emis_unit_id = @p0", unit));
        }

        [Fact]
        public void ApportionmentNotAddingUpTo100IsRefused()
        {
            var (site, q, unit, Form) = ProcessFixture();
            // 70 plus 20 makes 90, so the add is refused with the apportionment message and no row
            // is stored.
            string refused = site.Post("/UnitProcess/Add" + q, Form(0, "Short", "70", "20"));
            Assert.Contains("The release point apportionment must add up to 100 percent.", refused);
            Assert.Equal(0L, Site.Sql("SELECT count(*) FROM m_unit_proc WHERE emis_unit_id = @p0", unit));

            // The form shown again, mended, is saved as rendered.
            site.Post("/UnitProcess/Add" + q, Site.Fields(refused, "/UnitProcess/Add", ("Item.UnitProcessReleasePoints[1].AvgPctEmission", "30")));
            // Changing the second share to 30 makes 70 plus 30 equal 100, so the re-posted form
            // stores one process.
            Assert.Equal(1L, Site.Sql("SELECT count(*) FROM m_unit_proc WHERE emis_unit_id = @p0", unit));
        }
    }
}
