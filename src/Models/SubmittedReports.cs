using System;

namespace Eltatra.Models
{
    /// <summary>
    /// Submitted reports summary: the report, its year, its facility and when it was received.
    /// </summary>
    public class SubmittedReports : BaseIdentityModel
    {
        public virtual int Number { get; set; }

        public virtual int FacilityId { get; set; }

        public virtual string FacilityName { get; set; }

        public virtual DateTime? ReceivedDate { get; set; }
    }
}
