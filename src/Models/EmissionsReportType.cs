namespace Eltatra.Models
{
    /// <summary>
    /// Enumeration of emission report types
    /// </summary>
    public enum EmissionsReportType
    {
        /// <summary>
        /// Matches GetTotalEmissionsByFacility.
        /// </summary>
        Facility,
        /// <summary>
        /// Matches GetTotalEmissionsByReleasePoint.
        /// </summary>
        ReleasePoint,
        /// <summary>
        /// Matches GetTotalEmissionsByEmissionUnit.
        /// </summary>
        EmissionUnit
    }
}
