/*
 * NHibernate data access for control devices and their pollutant rows. Each query method in the
 * first class opens its own session from GetSession, runs a LINQ query, materializes the result
 * with ToList or Count and disposes the session before returning. Devices are reached from a unit
 * process or emission unit through its control approach rows and then the device link rows that
 * point at approaches. The pollutant class runs raw SQL in a session the caller supplies and does
 * not dispose it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NHibernate;
using NHibernate.Linq;
using Eltatra.Models;
using System.Data.SqlClient;

namespace Eltatra.Data
{
    public class PublicControlDeviceData : BaseData<PublicControlDevice>, IControlDeviceData
    {
        public List<ControlDeviceModel> GetControlDevicesByFacility(int facilityId)
        {
            using (ISession session = GetSession())
            {
                IQueryable<PublicControlDevice> devices = session.Query<PublicControlDevice>().Where(d => d.FacilityId == facilityId);
                return devices.ToList<ControlDeviceModel>();
            }
        }

        public List<string> GetControlDeviceIdentifiersByUnitProcessId(int unitProcessId)
        {
            List<string> identifiers;
            using (ISession session = GetSession())
            {
                // Distinct collapses repeats: a device linked through two approaches of the same
                // unit process would otherwise yield its identifier twice.
                identifiers = (from d in session.Query<PublicUnitProcessControlApproach>()
                               where d.UnitProcessId == unitProcessId
                               join e in session.Query<PublicUnitProcessControlDevice>() on d.Id equals e.ControlApproachId
                               join f in session.Query<PublicControlDevice>() on e.ControlDeviceId equals f.Id
                               select f.Identifier).Distinct().ToList();
            }
            // The list was materialized inside the using block, so it stays valid after the
            // session is disposed.
            return identifiers;
        }

        public bool IsIdentifierUnique(ControlDeviceModel controlDevice)
        {
            using (ISession session = GetSession())
            {
                // Excluding the device's own Id lets an edited device keep its identifier; the
                // check is scoped to one facility. Example: saving Id 5 with identifier "A" in
                // facility 3 returns false only if another device, say Id 7, already holds "A" in
                // facility 3.
                return session.Query<PublicControlDevice>()
                    .Where(cd => cd.Identifier == controlDevice.Identifier
                                 && cd.Id != controlDevice.Id
                                 && cd.FacilityId == controlDevice.FacilityId)
                    .Count() == 0;
            }
        }


        /// <summary>
        /// Devices of the facility that belongs to the report.
        /// </summary>
        public List<ControlDeviceModel> GetControlDevicesByReport(int reportId)
        {
            using (ISession session = GetSession())
            {
                // The facility's ReportId is joined to the report row's Id, while the filter
                // compares the parameter with the report's ReportId column.
                return (from d in session.Query<PublicControlDevice>()
                        join f in session.Query<PublicFacilityModel>() on d.FacilityId equals f.Id
                        join r in session.Query<PublicReportModel>() on f.ReportId equals r.Id
                        where r.ReportId == reportId
                        select d).ToList<ControlDeviceModel>();
            }
        }

        public List<ControlDeviceModel> GetControlDevicesByUnitProcess(int unitProcessId)
        {
            using (ISession session = GetSession())
            {
                return (from a in session.Query<PublicUnitProcessControlApproach>()
                        where a.UnitProcessId == unitProcessId
                        join e in session.Query<PublicUnitProcessControlDevice>() on a.Id equals e.ControlApproachId
                        join d in session.Query<PublicControlDevice>() on e.ControlDeviceId equals d.Id
                        select d).Distinct().ToList<ControlDeviceModel>();
            }
        }

        public List<ControlDeviceModel> GetControlDevicesByEmissionUnit(int emissionUnitId)
        {
            using (ISession session = GetSession())
            {
                return (from a in session.Query<PublicEmissionUnitControlApproach>()
                        where a.EmissionUnitId == emissionUnitId
                        join e in session.Query<PublicEmissionUnitControlDevice>() on a.Id equals e.ControlApproachId
                        join d in session.Query<PublicControlDevice>() on e.ControlDeviceId equals d.Id
                        select d).Distinct().ToList<ControlDeviceModel>();
            }
        }

        /// <summary>
        /// True when no unit process or emission unit control approach uses the device.
        /// </summary>
        public bool CanDelete(int id)
        {
            using (ISession session = GetSession())
            {
                // The && short-circuits, so the emission unit links are only queried when no unit
                // process link uses the device.
                return !session.Query<PublicUnitProcessControlDevice>().Any(d => d.ControlDeviceId == id)
                    && !session.Query<PublicEmissionUnitControlDevice>().Any(d => d.ControlDeviceId == id);
            }
        }
    }

    public class PublicControlDevicePollutantData : BaseData<ControlDevicePollutant>, IControlDevicePollutantData
    {
        public bool DeleteAllByControlDevice(int controlDeviceId, ISession session)
        {
            // The device id is bound as a named parameter rather than concatenated into the SQL.
            ISQLQuery query = session.CreateSQLQuery("DELETE from P_CTRL_DEVC_POLLUTANT where CTRL_DEVC_ID = :controlDeviceId");
            query.SetInt32("controlDeviceId", controlDeviceId);

            // Returns false when no pollutant rows existed for the device, even though the
            // statement ran without error.
            return(query.ExecuteUpdate()>0);
        }

    }
}
