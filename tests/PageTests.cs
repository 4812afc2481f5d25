/*
 * Checks page and field help. Asking for help on an unknown controller, action and key yields ids,
 * an admin writes help text for them, and the text then comes back from the help endpoint and onto
 * the record forms' help icons.
 */
using System;
using System.Text.RegularExpressions;
using Xunit;

namespace Eltatra.Tests
{
    public class PageTests
    {
        /// <summary>
        /// The first "Id" number in the JSON; for example, "Id":42 gives "42", and an empty string
        /// comes back if there is none.
        /// </summary>
        private static string Id(string json) => Regex.Match(json, "\"Id\":(\\d+)").Groups[1].Value;

        [Fact]
        public void SavedHelpComesBackFromPageHelp()
        {
            // A fresh controller name, so the page and the field start without help.
            string ctrl = "P" + Guid.NewGuid().ToString("N").Substring(0, 8);
            var anyone = new Site();
            string page = Id(anyone.Get("/Page/Help/" + ctrl + "?act=Edit"));
            string field = Id(anyone.Get("/Page/Help/" + ctrl + "?act=Edit&key=Name"));

            var admin = Site.SignedIn();
            Assert.Contains(">/" + ctrl + "/Edit<", admin.Get("/Page/ManageHelpContent"));
            string saved = admin.Post("/Page/ManageHelpContent", ("SelectedPage", page), ("PageHelpText", "How to edit."),
                ("SelectedField", field), ("FieldHelpText", "The name."));
            Assert.Contains("saved successfully", saved);

            Assert.Contains("\"HelpText\":\"How to edit.\"", anyone.Get("/Page/Help/" + ctrl + "/Edit"));
            Assert.Contains("\"HelpText\":\"The name.\"", anyone.Get("/Page/Help/" + ctrl + "?act=Edit&key=Name"));
            // Asking again gives the same page id, so a repeated request does not make a second
            // page.
            Assert.Equal(page, Id(anyone.Get("/Page/Help/" + ctrl + "?act=Edit")));

            // The record forms draw a help icon on each field's label; clicking it (help.js) makes the field, the admin picks
            // page and field and writes its help, and the form's icon then carries that text.
            var r = SubmissionTests.NewInventory("100");
            var user = Site.SignedIn(Site.NewUser("Facility", r.Facility, "FacilityEditor"));
            // Appends the joins to the facility copy of the report and returns the scalar as text.
            string Copy(string sql) => Site.Sql(sql + " JOIN p_fac_site USING (fac_site_id) JOIN p_fac_emis_rpt USING (fac_emis_rpt_id) WHERE agn_rpt_id = @p0", r.Report).ToString();
            string q = $"?facilityId={r.Facility}&reportId={r.Report}", up = Copy("SELECT unit_proc_id FROM p_unit_proc JOIN p_emis_unit USING (emis_unit_id)");
            string pe = Site.Sql("SELECT rpt_prd_id FROM p_rpt_prd WHERE unit_proc_id = @p0", int.Parse(up)).ToString();
            foreach (var (form, name) in new[] { ($"/ReleasePoint/Edit/{Copy("SELECT rel_pt_id FROM p_rel_pt")}{q}", "ReleasePoint"),
                ($"/ProcessEmission/Edit/{pe}{q}&unitProcessId={up}", "ProcessEmission") })
            {
                Assert.Contains("helpId='Comment' class='custom-field-help' />Comment</", user.Get(form));
                string key = Id(user.Get("/Page/Help/" + name + "?act=Edit&key=Comment"));
                // The page's id is read from the option in the admin's page list whose text is
                // that controller's Edit path.
                string pageId = Regex.Match(admin.Get("/Page/ManageHelpContent"), "<option value=\"(\\d+)\">/" + name + "/Edit<").Groups[1].Value;
                Assert.Matches("\"Id\":" + key + "\\D", admin.Get("/Page/GetAllPageFields?pageId=" + pageId));
                string help = "Remarks on " + Guid.NewGuid().ToString("N");
                // The current page help is read and posted back unchanged, so saving the field
                // help keeps it rather than replacing it.
                string pageHelp = Regex.Match(admin.Get("/Page/GetPage?pageId=" + pageId), "\"HelpText\":\"([^\"]*)\"").Groups[1].Value;
                admin.Post("/Page/ManageHelpContent", ("SelectedPage", pageId), ("PageHelpText", pageHelp), ("SelectedField", key), ("FieldHelpText", help));
                // The form then carries the field help text in the icon's data attribute.
                Assert.Contains("data-field-field-help='" + help + "'", user.Get(form));
                Assert.Contains(help, user.Get("/Page/Help/" + name + "?act=Edit&key=Comment"));
            }
        }
    }
}
