using System.Collections.Generic;
using System.Linq;
using NHibernate.Linq;
using Eltatra.Models;

namespace Eltatra.Data
{
    /// <summary>
    /// Data access for agency-level emission units, exposed through IEmissionUnitData as the shared
    /// EmissionUnit type.
    /// </summary>
    public class AgencyEmissionUnitData : BaseData<AgencyEmissionUnit>, IEmissionUnitData
    {
        #region IEmissionUnitData Members

        /// <summary>
        /// Gets a collection of emission unit in base of a specific facility
        /// </summary>
        /// <param name="facilityId">
        /// The facility id.
        /// </param>
        /// <returns>
        /// Collection of Emission Units
        /// </returns>
        public List<EmissionUnit> GetEmissionUnitsByFacility(int facilityId)
        {
            using (var session = GetSession())
            {
                // Includes dispose
                return
                    session.Query<AgencyEmissionUnit>().Where(
                        d => d.FacilityId == facilityId).ToList<EmissionUnit>();
            }
        }

        /// <summary>
        /// Gets a collection of emissions units by a specific report id
        /// </summary>
        /// <param name="reportId">
        /// The report Id.
        /// </param>
        /// <returns>
        /// Collection of Emission Units
        /// </returns>
        public List<EmissionUnit> GetEmissionUnitsByReport(int reportId)
        {
            using (var session = GetSession())
            {
                // Units are joined to facilities because the report id is stored on the facility,
                // not on the unit.
                var joint =
                    session.Query<AgencyEmissionUnit>().Join(
                        session.Query<AgencyFacilityModel>(),
                        d => d.FacilityId,
                        g => g.Id,
                        (d, g) => new { d, g });


                // Unlike the process query by facility, no Distinct is applied here. Each unit
                // appears once for each matching facility row.
                return joint.Where(h => h.g.ReportId == reportId).Select(h => h.d).ToList<EmissionUnit>();
            }
        }


        /// <summary>
        /// Checks whether the emission unit can be deleted
        /// </summary>
        /// <param name="id">agency emission to check</param>
        /// <returns>returns true if can be deleted, false otherwise</returns>
        public bool CanDelete(int id)
        {
            // A unit is referenced when any P_EMIS_UNIT or M_EMIS_UNIT row names it as its master.
            // A nonzero count blocks deletion.
            string query = @"SELECT COUNT(*)
                            FROM M_EMIS_UNIT
                            WHERE
                            EMIS_UNIT_ID IN (SELECT EMIS_UNIT_ID FROM P_EMIS_UNIT WHERE MSTR_EMIS_UNIT_ID = {0})
                            OR EMIS_UNIT_ID IN (SELECT EMIS_UNIT_ID FROM M_EMIS_UNIT WHERE MSTR_EMIS_UNIT_ID = {0})";
            // The same parameter name fills both {0} slots, so one bound value serves both
            // subqueries.
            query = string.Format(query, CreateParameterName("emission_unit_id"));
            var parameters = AdoTemplate.CreateDbParameters();
            parameters.Add("emission_unit_id", System.Data.DbType.Int32).Value = id;
            return System.Convert.ToInt32(AdoTemplate.ExecuteScalar(System.Data.CommandType.Text, query, parameters)) == 0;
        }

        /// <summary>
        /// Check if a emission unit identifier is unique
        /// </summary>
        /// <param name="emissionUnit">emission unit</param>
        /// <returns>true if is unique</returns>
        public bool IsIdentifierUnique(EmissionUnit emissionUnit)
        {
            using (var session = GetSession())
            {
                // The unit's own id is excluded so that an update is not flagged. Identifiers need
                // to be unique only within one facility.
                return session.Query<AgencyEmissionUnit>().Where(eu => eu.Identifier == emissionUnit.Identifier && eu.Id != emissionUnit.Id && eu.FacilityId == emissionUnit.FacilityId).Count() == 0;
            }
        }


        /// <summary>
        /// Identifiers of the emission units whose control approach uses the device, each once.
        /// The device belongs to one facility, so the report adds no further filter.
        /// </summary>
        public List<string> GetEmissionUnitIdentifiers(int controlDeviceId, int reportId)
        {
            return GetEmissionUnitsByControlDevice(controlDeviceId).Select(u => u.Identifier).Distinct().ToList();
        }

        /// <summary>
        /// Emission units whose control approach uses the device.
        /// </summary>
        public List<EmissionUnit> GetEmissionUnitsByControlDevice(int controlDeviceId)
        {
            using (var session = GetSession())
            {
                return (from e in session.Query<AgencyEmissionUnitControlDevice>()
                        where e.ControlDeviceId == controlDeviceId
                        join a in session.Query<AgencyEmissionUnitControlApproach>() on e.ControlApproachId equals a.Id
                        join u in session.Query<AgencyEmissionUnit>() on a.EmissionUnitId equals u.Id
                        select u).Distinct().ToList<EmissionUnit>();
            }
        }

        #endregion
    }
}
