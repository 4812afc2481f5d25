/*
 * Stores one request to amend a report: who asked, when and why, whether it was approved, and who
 * closed it and when, with the requesting user, facility and report held alongside.
 */
using System;

namespace Eltatra.Models
{
    /// <summary>
    /// A facility user's request to amend a report; open while nobody has closed it.
    /// </summary>
    public class AmendmentRequestModel : BaseIdentityModel, IRequestModel
    {
        public virtual int ReportId { get; set; }
        public virtual int RequestByUserId { get; set; }
        public virtual bool RequestApprovedIndicator { get; set; }
        public virtual DateTime RequestDate { get; set; }
        public virtual string RequestReason { get; set; }
        /// <summary>
        /// Nullable, so it and ClosedDate can stay empty on a request that nobody has closed yet.
        /// </summary>
        public virtual int? ClosedByUserId { get; set; }
        public virtual DateTime? ClosedDate { get; set; }
        public virtual string Comment { get; set; }
        public virtual UserModel RequestedByUser { get; set; }
        public virtual FacilityModel Facility { get; set; }
        public virtual AgencyReport Report { get; set; }
    }
}
