/*
 * Repudiation request for one submission that satisfies IRequestModel; it holds the submission and
 * user ids as plain keys beside the loaded requesting user, facility and agency report.
 */
using System;

namespace Eltatra.Models
{
    /// <summary>
    /// Request to repudiate (withdraw) a submitted report (SER_REPUD_RQST).
    /// </summary>
    public class RepudiateRequestModel : BaseIdentityModel, IRequestModel
    {
        public virtual int SubmissionId { get; set; }
        public virtual int RequestByUserId { get; set; }
        public virtual DateTime RequestDate { get; set; }
        public virtual string RequestReason { get; set; }
        /// <summary>
        /// Closing fields are nullable, unlike the request fields.
        /// </summary>
        public virtual int? ClosedByUserId { get; set; }
        public virtual DateTime? ClosedDate { get; set; }
        public virtual string Comment { get; set; }
        public virtual UserModel RequestedByUser { get; set; }
        public virtual FacilityModel Facility { get; set; }
        public virtual AgencyReport Report { get; set; }
    }
}
