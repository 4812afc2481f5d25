using System;
using System.Collections.Generic;
using System.Linq;
using Eltatra.Models;
using Spring.Data.Common;
using System.Data;
using NHibernate.Transform;
using NHibernate.Linq;

namespace Eltatra.Data
{
    /// <summary>
    /// Manages saving, loading, and validating Control Devices
    /// </summary>
    /// <seealso cref="Eltatra.Models.ControlDeviceModel"/>
    public class AgencyControlDeviceData : BaseData, IControlDeviceData
    {
        #region Read Methods

        /// <summary>
        /// Loads all Control Devices based on Facility ID
        /// </summary>
        /// <param name="facilityId">Facility ID to load from</param>
        /// <returns>List of Control Devices</returns>
        public List<ControlDeviceModel> GetControlDevicesByFacility(int facilityId)
        {
            using (var session = GetSession()) {
                // The query is materialized inside the using block, so the list is complete before
                // the session is disposed; returning the bare query would run it after disposal.
                return session.Query<AgencyControlDevice>().Where(d => d.FacilityId == facilityId).ToList<ControlDeviceModel>();
            }
        }
        /// <summary>
        /// Loads all Control Devices based on Report ID.
        /// </summary>
        /// <param name="reportId">Report ID</param>
        /// <returns>List of Control Devices</returns>
        public List<ControlDeviceModel> GetControlDevicesByReport(int reportId)
        {
            List<ControlDeviceModel> controlDevices;
            using (var session = GetSession()) {
                // The join limits the result to devices whose facility belongs to the report; a
                // device whose facility ID matches no facility row is left out.
                controlDevices = (from cd in session.Query<AgencyControlDevice>()
                                  join f in session.Query<AgencyFacilityModel>() on cd.FacilityId equals f.Id
                                  where f.ReportId == reportId
                                  select cd).ToList<ControlDeviceModel>();
            }
            // The list is returned after the session is closed, so lazy members not loaded by the
            // query cannot be read from these objects later.
            return controlDevices;
        }


        /// <summary>
        /// Identifiers of the devices in the unit process's control approach, each once.
        /// </summary>
        public List<string> GetControlDeviceIdentifiersByUnitProcessId(int unitProcessId)
        {
            return GetControlDevicesByUnitProcess(unitProcessId).Select(d => d.Identifier).Distinct().ToList();
        }

        /// <summary>
        /// Devices in the unit process's control approach.
        /// </summary>
        public List<ControlDeviceModel> GetControlDevicesByUnitProcess(int unitProcessId)
        {
            using (var session = GetSession()) {
                return (from a in session.Query<AgencyUnitProcessControlApproach>()
                        where a.UnitProcessId == unitProcessId
                        join e in session.Query<AgencyUnitProcessControlDevice>() on a.Id equals e.ControlApproachId
                        join d in session.Query<AgencyControlDevice>() on e.ControlDeviceId equals d.Id
                        select d).Distinct().ToList<ControlDeviceModel>();
            }
        }

        /// <summary>
        /// Devices in the emission unit's control approach.
        /// </summary>
        public List<ControlDeviceModel> GetControlDevicesByEmissionUnit(int emissionUnitId)
        {
            using (var session = GetSession()) {
                return (from a in session.Query<AgencyEmissionUnitControlApproach>()
                        where a.EmissionUnitId == emissionUnitId
                        join e in session.Query<AgencyEmissionUnitControlDevice>() on a.Id equals e.ControlApproachId
                        join d in session.Query<AgencyControlDevice>() on e.ControlDeviceId equals d.Id
                        select d).Distinct().ToList<ControlDeviceModel>();
            }
        }
        #endregion

        #region Write Methods

        /// <summary>
        /// Checks if the given Control Device can be deleted
        /// </summary>
        /// <param name="id">ID of device to check</param>
        /// <returns>True if deletable, false otherwise</returns>
        public bool CanDelete(int id)
        {
            string sql = @"SELECT Count(*)
                            FROM M_CTRL_DEVC
                            WHERE
                            CTRL_DEVC_ID IN (SELECT CTRL_DEVC_ID FROM P_CTRL_DEVC WHERE MSTR_CTRL_DEVC_ID = {0})
                            OR CTRL_DEVC_ID IN (SELECT CTRL_DEVC_ID FROM M_CTRL_DEVC WHERE MSTR_CTRL_DEVC_ID = {0})";

            // The same parameter name fills both {0} slots, so one bound value serves both
            // subqueries; CreateParameterName supplies the prefix the provider expects.
            sql = string.Format(sql, CreateParameterName("control_device_id"));

            IDbParameters parameters = AdoTemplate.CreateDbParameters();
            parameters.Add("control_device_id", DbType.Int32).Value = id;

            // ExecuteScalar may return a type other than int for COUNT, depending on the provider,
            // so Convert.ToInt32 is used instead of a cast.
            int count = Convert.ToInt32(AdoTemplate.ExecuteScalar(CommandType.Text, sql, parameters));

            // The device can be deleted only when no row in either table names it as a master
            // device; any such reference blocks deletion.
            return count == 0;
        }

        /// <summary>
        /// Determines if a Control Device is unique based on identifier and facility
        /// </summary>
        /// <param name="controlDevice">Control Device to check</param>
        /// <returns>True if no other Control Device with the same identifier exists in the facility, false otherwise</returns>
        /// <seealso cref="Eltatra.Models.ListItemModel.Identifier"/>
        public bool IsIdentifierUnique(ControlDeviceModel controlDevice)
        {
            using (var session = GetSession()) {
                // Excluding the device's own ID lets an existing device keep its identifier when
                // it is saved again; a new device with ID 0 is checked against every device in the
                // facility.
                return session.Query<AgencyControlDevice>().Where(cd => cd.Identifier == controlDevice.Identifier && cd.Id != controlDevice.Id && cd.FacilityId == controlDevice.FacilityId).Count() == 0;
            }
        }
        #endregion
    }
}
