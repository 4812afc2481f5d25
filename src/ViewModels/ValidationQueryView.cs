using Eltatra.Models;

namespace Eltatra.ViewModels
{
    /// <summary>
    /// Validation of a report, and what to do when it passes (1 = yes).
    /// </summary>
    public class ValidationQueryView : BaseViewModel
    {
        public int FacilityId { get; set; }

        public int ReportId { get; set; }

        public AgencyReport Report { get; set; }

        public UserView User { get; set; }

        public int SubmitOnSuccess { get; set; }

        public int DownloadOnSuccess { get; set; }
    }
}
