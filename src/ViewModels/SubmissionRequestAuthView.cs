using System;

namespace Eltatra.ViewModels
{
    /// <summary>
    /// Signing of a report: password and challenge answer posted, and the signed result.
    /// </summary>
    public class SubmissionRequestAuthView : BaseViewModel
    {
        public FacilityView Facility { get; set; }

        public UserView User { get; set; }

        public int FacilityId { get; set; }

        public int ReportId { get; set; }

        public string Password { get; set; }

        public string Question { get; set; }

        public string Answer { get; set; }

        public DateTime? SignedOn { get; set; }

        public string ConfirmNumber { get; set; }

        public int SignedDocumentId { get; set; }
    }
}
