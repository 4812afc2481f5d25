using System.Web.Mvc;
using Eltatra.EIS4Eltatra;

namespace Eltatra.ViewModels
{
    /// <summary>
    /// Staging of facility data for an EIS submission: category, facilities and year.
    /// </summary>
    public class PopulateStagingTablesView : BaseViewModel
    {
        public EISCategory EisCategory { get; set; }

        /// <summary>
        /// Comma-separated facility ids, e.g. "1,2,3".
        /// </summary>
        public string SelectedFacilities { get; set; }

        public bool UseMasterFacility { get; set; }

        public SelectList FacilityInventoryYears { get; set; }

        public int SelectedFacilityInventoryYear { get; set; }

        public SelectList PointEmissionsYears { get; set; }

        public int SelectedPointEmissionsYear { get; set; }
    }
}
