using System;

namespace Eltatra.Models
{
    /// <summary>
    /// Header row of the EIS staging data prepared for a submission.
    /// </summary>
    public class Cers : BaseIdentityModel
    {
        public virtual string DataCategory { get; set; }
        public virtual string UserEmail { get; set; }
        public virtual string ProgSysCode { get; set; }
        public virtual int EmissionYear { get; set; }
        public virtual string Model { get; set; }
        public virtual string ModelVersion { get; set; }
        public virtual DateTime? EmissionCreationDate { get; set; }
        public virtual string SubmissionComment { get; set; }
    }
}
