/*
 * Declares a lookup from a report id to a public facility model; the Obsolete attribute makes
 * every use of this interface a compiler warning.
 */
#region Using Directives

using System;
using Eltatra.Models;

#endregion

namespace Eltatra.Data
{
    /// <summary>
    /// Data interface for ReportFacilityData
    /// </summary>
    [Obsolete("Methods have been moved to IFacilityData")]
    public interface IReportFacilityData : IBaseData
    {
        PublicFacilityModel GetReportFacility(int reportId);
    }
}
