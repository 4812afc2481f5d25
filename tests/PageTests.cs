using System;
using System.Text.RegularExpressions;
using Xunit;

namespace Eltatra.Tests
{
    public class PageTests
    {
        private static string Id(string json) => Regex.Match(json, "\"Id\":(\\d+)").Groups[1].Value;

        [Fact]
        public void SavedHelpComesBackFromPageHelp()
        {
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
            Assert.Equal(page, Id(anyone.Get("/Page/Help/" + ctrl + "?act=Edit")));
        }
    }
}
