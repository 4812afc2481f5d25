#region Using Directives

using System.Collections.Generic;
using Eltatra.Models;

#endregion

namespace Eltatra.Data
{
    /// <summary>
    /// Data interface for EmissionUnitData
    /// </summary>
    public interface IEmissionUnitData : IBaseData
    {
        #region Methods

        /// <summary>
        /// Gets a list of emission units by the given report id.
        /// </summary>
        /// <param name="reportId">report id</param>
        /// <returns>list of emission units</returns>
        List<EmissionUnit> GetEmissionUnitsByReport(int reportId);

        /// <summary>
        /// Returns all emission units of a facility rather than of a single report, so one unit may
        /// appear as it was carried across years.
        /// </summary>
        List<EmissionUnit> GetEmissionUnitsByFacility(int facilityId);

        /// <summary>
        /// Gets a list of emission unit identifiers by the given control device id and report id.
        /// </summary>
        /// <param name="controlDeviceId">control device id</param>
        /// <param name="reportId">report id</param>
        /// <returns>list of emission unit identifiers</returns>
        List<string> GetEmissionUnitIdentifiers(int controlDeviceId, int reportId);

        /// <summary>
        /// Gets a list of emission units by the given control device id.
        /// </summary>
        /// <param name="controlDeviceId">control device id</param>
        /// <returns>list of emission units</returns>
        List<EmissionUnit> GetEmissionUnitsByControlDevice(int controlDeviceId);

        /// <summary>
        /// Determines whether can delete an emission unit since contained
        /// regulation program data may exist on other reports.
        /// </summary>
        /// <param name="id">emission unit id</param>
        /// <returns>true if can delete; otherwise false</returns>
        bool CanDelete(int id);

        /// <summary>
        /// True when the emission unit's identifier is not already taken by another unit in its
        /// scope; check before saving to avoid duplicate business keys.
        /// </summary>
        bool IsIdentifierUnique(EmissionUnit emissionUnit);

        #endregion
    }
}
