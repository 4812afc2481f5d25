/*
 * Declares the shape that amendment and repudiation requests share: who asked, when and why, how
 * the request was closed, and the linked user, facility and report.
 */
using System;

namespace Eltatra.Models
{
    /// <summary>
    /// Interface for amendment and repudiation requests
    /// </summary>
    public interface IRequestModel
    {
        #region Properties

        int RequestByUserId
        {
            get; set;
        }

        DateTime RequestDate
        {
            get; set;
        }

        string RequestReason
        {
            get; set;
        }

        /// <summary>
        /// This is nullable like ClosedDate, so an open request can hold no closing user or date.
        /// </summary>
        int? ClosedByUserId
        {
            get; set;
        }

        DateTime? ClosedDate
        {
            get; set;
        }

        string Comment
        {
            get; set;
        }

        UserModel RequestedByUser
        {
            get; set;
        }

        FacilityModel Facility
        {
            get; set;
        }

        AgencyReport Report
        {
            get; set;
        }

        #endregion
    }
}
