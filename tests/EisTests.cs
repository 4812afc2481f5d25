/*
 * Stages a started facility report into the cers_ tables, submits it to an exchange node, and
 * checks the staged row counts, the submission history and the zipped documents. Each test picks a
 * year from 2100 to 2899 so that its a_eis_subm row and staged data are not mixed with another
 * run's. Submit posts the same form in both tests, and only the node URL differs: the form's own
 * default in one test and an unreachable address in the other.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Ionic.Zip;
using Xunit;

namespace Eltatra.Tests
{
    public class EisTests
    {
        /// <summary>A facility whose 2012 report copy for the agency holds one unit, process and CO emission.</summary>
        static int NewStartedFacility(int year)
        {
            var r = SubmissionTests.NewInventory("100", year, false);
            Site.Sql("SELECT * FROM p_start_agn_rpt(@p0, 0, 0)", r.Report);
            return r.Facility;
        }

        /// <summary>
        /// Left joins run from the facility site down to the emissions. Counting rows where the
        /// given column is not null gives how many units, processes or emissions were staged for
        /// the facility, and Convert.ToInt32 turns the long count into an int.
        /// </summary>
        static int Staged(string table, int facility) => Convert.ToInt32(Site.Sql(
            "SELECT count(*) FROM cers_fac_site f LEFT JOIN cers_emis_unit u USING (cers_fac_site_id) LEFT JOIN cers_unit_emis_prcs p USING (cers_emis_unit_id) " +
            "LEFT JOIN cers_rpt_prd r USING (cers_prcs_id) LEFT JOIN cers_rpt_prd_emis e USING (cers_rpt_prd_id) WHERE f.mstr_fac_site_id = @p0 AND " + table + " IS NOT NULL", facility));

        static string Submit(Site site, int year, string nodeUrl) => site.Post("/Agency/SubmitEpaData",
            ("SelectedDataCategory", "PointSource"), ("SelectedInventoryYear", year.ToString()), ("SelectedReportType", "A"), ("SelectedSubmissionType", "QA"),
            ("AuthorName", "Ann Author"), ("OrganizationName", "State Air Agency"), ("InventoryNodeUrl", nodeUrl), ("UserName", "eltatra"), ("Password", "eltatra"));

        [Fact]
        public void StagedPointEmissionsAreSubmittedToTheNodeAndFollowedInTheHistory()
        {
            int year = 2100 + new Random().Next(800);
            int facility = NewStartedFacility(year);
            var site = Site.SignedIn();
            Assert.Contains("Stage", site.Get("/Agency/PopulateStagingTables"));
            string page = site.Post("/Agency/PopulateStagingTables", ("EisCategory", "PointSource"), ("SelectedFacilities", facility.ToString()),
                ("SelectedPointEmissionsYear", year.ToString()), ("SelectedFacilityInventoryYear", year.ToString()));
            Assert.Contains("Data successfully staged for 1 facility.", page);
            Assert.Equal(1, Staged("u.unit_iden", facility));
            Assert.Equal(1, Staged("p.prcs_iden", facility));
            Assert.Equal(1, Staged("e.pollutant_cd", facility));

            Assert.Contains("Submit", site.Get("/Agency/SubmitEpaData"));
            // The node URL is taken from the InventoryNodeUrl value that the form itself fills in.
            Submit(site, year, Regex.Match(site.Get("/Agency/SubmitEpaData"), "name=\"InventoryNodeUrl\"[^>]*value=\"([^\"]+)\"").Groups[1].Value);
            Assert.Equal("/Agency/EpaSubmissions", site.Path);
            // The transaction id recorded for this year ties together the status row and the
            // document download.
            string tid = (string)Site.Sql("SELECT transaction_iden FROM a_eis_subm WHERE rpt_year = @p0", year);
            Assert.Contains("\"Status\":\"Completed\"", site.Get("/Agency/GetSubmissions"));
            // The history of a completed submission has no GetEisXml link. In the other test the
            // failure page links to the XML that way.
            Assert.DoesNotContain("GetEisXml", site.Get("/Agency/ViewSubmissionHistory"));
            Assert.Equal("Completed", Site.Sql("SELECT subm_status FROM a_eis_subm WHERE transaction_iden = @p0", tid));

            // The download is a zip holding ProcessingReport.xml and an inner zip whose name
            // starts with EIS_. The inner zip is extracted to memory and rewound to position 0
            // before it is read, and its first entry is the submitted XML.
            using (var documents = ZipFile.Read(new MemoryStream(site.GetBytes("/Agency/GetSubmissionDocument?transactionId=" + tid))))
            {
                var inner = new MemoryStream();
                documents.Entries.First(e => e.FileName.StartsWith("EIS_")).Extract(inner);
                inner.Position = 0;
                var submitted = ZipFile.Read(inner);
                string xml = new StreamReader(submitted.Entries.First().OpenReader()).ReadToEnd();
                Assert.Contains("<UnitIdentifier>EU-1</UnitIdentifier>", xml);
                Assert.Contains("<ProcessIdentifier>P-1</ProcessIdentifier>", xml);
                Assert.Contains("<PollutantCode>CO</PollutantCode>", xml);
                Assert.Contains("Completed", new StreamReader(documents["ProcessingReport.xml"].OpenReader()).ReadToEnd());
            }
        }

        [Fact]
        public void ANodeThatCannotBeReachedGivesTheCommunicationMessageWithTheGeneratedXml()
        {
            int year = 2100 + new Random().Next(800);
            int facility = NewStartedFacility(year);
            var site = Site.SignedIn();
            site.Post("/Agency/PopulateStagingTables", ("EisCategory", "PointSource"), ("SelectedFacilities", facility.ToString()), ("SelectedPointEmissionsYear", year.ToString()));
            // Nothing is expected to answer on port 9 of the loopback address, so the node cannot
            // be reached.
            string page = Submit(site, year, "http://127.0.0.1:9/node");
            Assert.Contains("Could not communicate with the exchange node.", page);
            // The failure page links to the generated XML by id in a single-quoted href, and the
            // download is a zip whose first entry holds the XML.
            string link = Regex.Match(page, "href='(/Agency/GetEisXml/\\d+)'").Groups[1].Value;
            using (var zip = ZipFile.Read(new MemoryStream(site.GetBytes(link))))
                Assert.Contains("<PollutantCode>CO</PollutantCode>", new StreamReader(zip.Entries.First().OpenReader()).ReadToEnd());
        }
    }
}
