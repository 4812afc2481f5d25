/*
 * Checks the lookup endpoints by reducing their JSON to the codes they return, then comparing
 * those with the database or with fixed lists.
 */
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace Eltatra.Tests
{
    public class LookupTests
    {
        /// <summary>
        /// Takes every "Code" value from the JSON, sorts them and joins them with commas; for
        /// example, NOX and CO give "CO,NOX", and no codes give an empty string.
        /// </summary>
        private static string Codes(string json) =>
            string.Join(",", Regex.Matches(json, "\"Code\":\"([^\"]*)\"").Cast<Match>().Select(m => m.Groups[1].Value).OrderBy(c => c));

        [Fact]
        public void GetReturnsThePollutantsMatchingTheText()
        {
            string expected = (string)Site.Sql("SELECT string_agg(e_pollutant_cd, ',' ORDER BY e_pollutant_cd) FROM e_pollutant WHERE e_pollutant_cd ILIKE '%co%' OR pollutant_desc ILIKE '%co%'");
            string found = Codes(new Site().Get("/Lookup/Get?type=EpaPollutant&query=CO&year=2012&size=100"));
            // The database list is sorted again in C#, so both sides use the same ordering before
            // they are compared.
            Assert.Equal(string.Join(",", expected.Split(',').OrderBy(c => c)), found);
            Assert.Contains("CO", found.Split(','));
            Assert.DoesNotContain("NOX", found.Split(','));
        }

        [Fact]
        public void SccLevelsAndNamedQueriesNarrowTheChoice()
        {
            var site = new Site();
            Assert.Contains("External Combustion Boilers", Codes(site.Get("/Lookup/GetScc?type=sccLevelOne")));
            Assert.Equal("Natural Gas,Residual Oil", Codes(site.Get("/Lookup/GetScc?type=sccLevelThree&levelOne=External Combustion Boilers&levelTwo=Industrial")));
            Assert.Equal("10200602", Codes(site.Get("/Lookup/GetScc?type=scc&levelOne=External Combustion Boilers&levelTwo=Industrial&levelThree=Natural Gas&year=2012")));
            Assert.Equal("01097", Codes(site.Get("/Lookup/GetCustomQuery?type=county&query=mob")));
            // size=1 limits the answer to a single county, 01001.
            Assert.Equal("01001", Codes(site.Get("/Lookup/GetCustomQuery?type=county&query=01&size=1")));
        }
    }
}
