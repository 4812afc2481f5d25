#region Using Directives

using System.Collections.Generic;
using Eltatra.Models;

#endregion

namespace Eltatra.Data
{
    /// <summary>
    /// Data interface for ControlDeviceData
    /// </summary>
    public interface IControlDeviceData : IBaseData
    {
        /// <summary>
        /// Gets a list of control device identifiers by the given unit process id.
        /// </summary>
        /// <param name="unitProcessId">unit process id</param>
        /// <returns>list of control device identifiers</returns>
        List<string> GetControlDeviceIdentifiersByUnitProcessId(int unitProcessId);

        /// <summary>
        /// Gets a list of control devices by the given unit process id.
        /// </summary>
        /// <param name="unitProcessId">unit process id</param>
        /// <returns>list of control device models</returns>
        List<ControlDeviceModel> GetControlDevicesByUnitProcess(int unitProcessId);

        /// <summary>
        /// Returns the control devices linked to the given emission unit; an id with no links gives
        /// an empty list rather than null, as with the other list lookups here.
        /// </summary>
        List<ControlDeviceModel> GetControlDevicesByEmissionUnit(int emissionUnitId);

        /// <summary>
        /// Returns every control device recorded for the facility, across its reports.
        /// </summary>
        List<ControlDeviceModel> GetControlDevicesByFacility(int facilityId);

        /// <summary>
        /// Returns the control devices that belong to one report, used for per-report listings.
        /// </summary>
        List<ControlDeviceModel> GetControlDevicesByReport(int reportId);

        /// <summary>
        /// Determines whether can delete a control device since contained entity control
        /// deivice or control device pollutant data may exist on other reports.
        /// </summary>
        /// <param name="id">control device id</param>
        /// <returns>true if can delete; otherwise false</returns>
        bool CanDelete(int id);

        /// <summary>
        /// True when no other control device in the same scope already uses this device's
        /// identifier; the device's own row does not count as a clash.
        /// </summary>
        bool IsIdentifierUnique(ControlDeviceModel controlDevice);
    }
}
