/*
 * Streams a zip of CSV exports to a signed-in user: the export service writes the archive into an
 * in-memory stream, which is returned as a download named after the export.
 */
using System;
using System.Web.Mvc;
using Eltatra.Service;
using System.IO;
using Eltatra.Utility;

namespace Eltatra.Controllers
{
    public class ExportController : BaseController
    {
        public ExportService ExportService { get; set; }

        [Authorize]
        [HttpGet]
        public FileStreamResult DownloadExport(string exportName, int reportId = 0, int facilityId = 0)
        {
            //Prepare Zip File
            var outputMemStream = new MemoryStream();
            ExportService.GenerateCsvExportToZip(exportName, reportId, facilityId, outputMemStream);
            // Rewinds the stream so the download starts at the first byte the service wrote rather
            // than at its end.
            outputMemStream.Position = 0;

          
            return File(outputMemStream, "application/octet-stream", String.Format("{0}.zip",exportName));

        }
    }
}
