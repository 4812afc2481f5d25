/*
 * Tests the report attachment and export pages of the running program through Site, a client with
 * its own cookies, and check the database with Site.Sql. Each test starts from
 * ProcessEmissionTests.StartedReport, which yields the site, facility id and report id. Uploads go
 * through Upload, which posts the multipart form. Each outcome is read from the returned page text
 * and from the path the request ended on.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using Ionic.Zip;
using Xunit;

namespace Eltatra.Tests
{
    [Collection("Report data")]
    public class ReportAttachmentTests
    {
        static string Upload(Site site, int fac, int rpt, string name, byte[] bytes)
        {
            var content = new MultipartFormDataContent();
            content.Add(new StringContent(rpt.ToString()), "ReportId");
            content.Add(new StringContent(fac.ToString()), "FacilityId");
            // The attachment's ReportId is the facility emission report row found by the agency
            // report id, so the form carries two different report ids.
            content.Add(new StringContent(Site.Sql("SELECT fac_emis_rpt_id FROM p_fac_emis_rpt WHERE agn_rpt_id = @p0", rpt).ToString()), "Item.Attachment.ReportId");
            content.Add(new StringContent("Permit " + name), "Item.Attachment.Description");
            content.Add(new ByteArrayContent(bytes), "file", name);
            return site.Post("/ReportAttachment/Upload/0", content);
        }

        [Fact]
        public void UploadedFileDownloadsTheSameAndIsGoneAfterDelete()
        {
            var (site, fac, rpt) = ProcessEmissionTests.StartedReport();
            var bytes = new byte[5000];
            // A fixed seed gives the same 5000 bytes on every run.
            new Random(1).NextBytes(bytes);

            Assert.Contains("The report attachment was uploaded successfully.", Upload(site, fac, rpt, "permit.pdf", bytes));
            Assert.Equal($"/ReportAttachment/List/{rpt}", site.Path);
            string list = site.Get($"/ReportAttachment/Get/{rpt}?facilityId={fac}");
            Assert.Contains("\"Name\":\"permit.pdf\"", list);
            // The id is the text between the first "Id": and the next }, so {"Id":42} gives 42.
            int id = int.Parse(list.Split(new[] { "\"Id\":" }, StringSplitOptions.None)[1].Split('}')[0]);

            Assert.Equal(bytes, site.GetBytes($"/ReportAttachment/Download/{id}?reportId={rpt}&facilityId={fac}"));
            Assert.Equal("application/pdf", site.Last.Content.Headers.ContentType.MediaType);

            Assert.Contains("The report attachment was deleted successfully.", site.Post($"/ReportAttachment/Delete/{id}?reportId={rpt}&facilityId={fac}"));
            Assert.DoesNotContain("permit.pdf", site.Get($"/ReportAttachment/Get/{rpt}?facilityId={fac}"));
        }

        [Fact]
        public void FileOfAnotherTypeOrFromAViewerIsRefused()
        {
            var (site, fac, rpt) = ProcessEmissionTests.StartedReport();

            Assert.Contains("Invalid file extension.", Upload(site, fac, rpt, "tool.exe", new byte[] { 77, 90 }));
            var viewer = Site.SignedIn(Site.NewUser("Facility", fac, "FacilityViewer"));
            viewer.Get($"/ReportAttachment/List/{rpt}?facilityId={fac}");
            Upload(viewer, fac, rpt, "permit.pdf", new byte[] { 37, 80, 68, 70 });
            Assert.Equal("/Errors/AccessDenied", viewer.Path);
            // Zero rows shows that neither the .exe nor the viewer's upload was stored.
            Assert.Equal(0L, Site.Sql("SELECT count(*) FROM p_rpt_attch a JOIN p_fac_emis_rpt r ON r.fac_emis_rpt_id = a.rpt_id WHERE r.agn_rpt_id = @p0", rpt));
        }

        [Fact]
        public void ReportExportIsAZipOfTheReportsRows()
        {
            var (site, _, rpt) = ProcessEmissionTests.StartedReport();
            var zip = ZipFile.Read(new MemoryStream(site.GetBytes($"/Export/DownloadExport?exportName=Inventory&reportId={rpt}")));

            // Names are sorted ordinally so the check does not depend on the order of entries in
            // the zip.
            Assert.Equal(new[] { "ControlDevices.csv", "EmissionUnits.csv", "Facility.csv", "ProcessEmissions.csv", "Processes.csv", "ReleasePoints.csv" },
                zip.EntryFileNames.OrderBy(n => n, StringComparer.Ordinal));
            var ms = new MemoryStream();
            zip["Processes.csv"].Extract(ms);
            // Trim drops the final line break and TrimEnd removes \r, so both line endings compare
            // alike.
            var lines = Encoding.UTF8.GetString(ms.ToArray()).Trim().Split('\n').Select(l => l.TrimEnd('\r')).ToArray();
            // A description with a comma is quoted, and é must survive the UTF-8 round trip.
            Assert.Equal(new[] { "EmissionUnitId,ProcessId,Description,SCC", "EU-1,P1,Gas,10200602", "EU-1,P2,\"Gas, non contrôlé\",10200602" }, lines);
        }
    }
}
