using System.Collections.Generic;
using Eltatra.Models;

namespace Eltatra.ViewModels
{
    /// <summary>
    /// Total emissions of one facility for one report year.
    /// </summary>
    public class EmissionReportView : BaseViewModel
    {
        public List<TotalEmissionsReportModel> ReportData { get; set; }

        public string ReportYear { get; set; }

        public string FacilityName { get; set; }
    }
}
