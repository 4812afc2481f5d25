using System.Collections.Generic;
using System.Web.Mvc;
using Eltatra.EIS4Eltatra;
using Eltatra.Models;

namespace Eltatra.ViewModels
{
    /// <summary>
    /// Submission of staged data to the EIS node: node settings, author, and the choices of
    /// report type, submission type and inventory year.
    /// </summary>
    public class SubmitEpaDataView : BaseViewModel
    {
        public SubmitEpaDataView()
        {
        }

        public SubmitEpaDataView(List<ReportingPeriodType> reportTypes, List<int> inventoryYears)
        {
            InitializeReportType(reportTypes);
            InitializeInventoryYear(inventoryYears);
        }

        public EISCategory SelectedDataCategory { get; set; }

        public string AuthorName { get; set; }

        public string OrganizationName { get; set; }

        public string InventoryNodeUrl { get; set; }

        public string UserName { get; set; }

        public string Password { get; set; }

        /// <summary>
        /// "Production" or "QA".
        /// </summary>
        public string SelectedSubmissionType { get; set; }

        public string SelectedReportType { get; set; }

        public int SelectedInventoryYear { get; set; }

        public SelectList ReportTypes { get; set; }

        public SelectList InventoryYears { get; set; }

        /// <summary>
        /// Report types to choose from, valued by EPA code and shown by name.
        /// </summary>
        public void InitializeReportType(List<ReportingPeriodType> reportTypes)
        {
            ReportTypes = new SelectList(reportTypes, "EpaCode", "Name", SelectedReportType);
        }

        public void InitializeInventoryYear(List<int> inventoryYears)
        {
            InventoryYears = new SelectList(inventoryYears, SelectedInventoryYear);
        }
    }
}
