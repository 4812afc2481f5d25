/*
 * Writes a zip of CSV files for a named export group to the output stream, one entry per query of
 * the group. Each query's rows are fetched by agency report id or by facility id and encoded as
 * UTF-8 CSV.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Ionic;
using Ionic.Zip;
using Eltatra.Data;
using Eltatra.Export;
using Eltatra.Utility;

namespace Eltatra.Service
{
    public class ExportService : BaseService
    {
        public List<ExportGroup> ExportGroups { get; set; }
        public DataSetData DataSetData { get; set; }

        public void GenerateCsvExportToZip(string exportName, int mAgencyReportId, int facilityId, Stream outputStream)
        {
            // The group name gets a prefix: Master_ for an agency user with id 0, Agency_ for an
            // agency user with a positive id, and Public_ otherwise. The Public_ case includes
            // agency users with a negative id. A non-agency user exporting Emissions reads group
            // Public_Emissions.
            if (SessionUtility.CurrentUser.IsAgencyUser() && mAgencyReportId == 0)
            {
                exportName = string.Format("Master_{0}", exportName);
            }
            else if (SessionUtility.CurrentUser.IsAgencyUser() && mAgencyReportId > 0)
            {
                exportName = string.Format("Agency_{0}", exportName);
            }
            else
            {
                exportName = string.Format("Public_{0}", exportName);
            }

            // Single throws unless exactly one configured group carries the prefixed name.
            var group = this.ExportGroups.Single(e => e.Name == exportName);

            using (var zip = new ZipFile())
            {
                foreach (string c in group.Queries.Keys)
                {
                    var stream = new MemoryStream(this.CreateCsvFileFromDataSet(
                          mAgencyReportId > 0 ? 
                    		this.DataSetData.GetDataSetByAgencyReportId(group.Queries[c], mAgencyReportId ) :
                    		this.DataSetData.GetDataSetByFacilityId(group.Queries[c], facilityId )
						));
                    // Each query key names its entry, so a key Point becomes Point.csv inside the
                    // zip.
                    zip.AddEntry(string.Format("{0}.csv", c), stream);
                }

                zip.Save(outputStream);
            }
        }

        private byte[] CreateCsvFileFromDataSet(IList<Dictionary<string, object>> list)
        {
            StringBuilder sb = new StringBuilder();

            if (list != null && list.Count > 0)
            {
                // Headers come from the first row's keys, and each row's values are written in
                // that row's own key order. Every row must therefore list its keys in the same
                // order as the first row. A null or empty list produces a zero-byte file, and
                // GetBytes adds no byte order mark.
                var headers = new ArrayList(list[0].Keys);

                sb.AppendLine(CsvUtility.CreateLine(headers.ToArray()));

                foreach (var row in list)
                {
                    var content = new ArrayList(row.Values);
                    sb.AppendLine(CsvUtility.CreateLine(content.ToArray()));
                }
            }

            // UTF-8 encoding keeps non-ASCII characters intact.
            return Encoding.UTF8.GetBytes(sb.ToString());
        }
    }
}
