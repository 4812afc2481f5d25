using System;
using System.Collections.Generic;
using System.Linq;
using NHibernate;
using NHibernate.Linq;
using Eltatra.Models;

namespace Eltatra.Data
{
    public class PublicEmissionUnitData : BaseData<PublicEmissionUnit>, IEmissionUnitData
    {
        public List<EmissionUnit> GetEmissionUnitsByFacility(int facilityId)
        {
           // Results are materialized inside the using block, so the list stays valid after the
           // session closes.
           using(var session = GetSession())
           {
               return session.Query<PublicEmissionUnit>().Where(d => d.FacilityId == facilityId).ToList<EmissionUnit>();
           }
        }

        public bool IsIdentifierUnique(EmissionUnit emissionUnit)
        {
            using (var session = GetSession())
            {
                // Excluding the unit's own Id lets an existing unit keep its identifier; a new
                // unit with Id 0 is compared against all units of its facility.
                return session.Query<PublicEmissionUnit>().Where(eu => emissionUnit.Identifier == eu.Identifier &&
                                                                        emissionUnit.Id != eu.Id &&
                                                                        emissionUnit.FacilityId == eu.FacilityId).Count() == 0;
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
                return (from e in session.Query<PublicEmissionUnitControlDevice>()
                        where e.ControlDeviceId == controlDeviceId
                        join a in session.Query<PublicEmissionUnitControlApproach>() on e.ControlApproachId equals a.Id
                        join u in session.Query<PublicEmissionUnit>() on a.EmissionUnitId equals u.Id
                        select u).Distinct().ToList<EmissionUnit>();
            }
        }

        /// <summary>
        /// Units of the facility that belongs to the report.
        /// </summary>
        public List<EmissionUnit> GetEmissionUnitsByReport(int reportId)
        {
            using (var session = GetSession())
            {
                return (from u in session.Query<PublicEmissionUnit>()
                        join f in session.Query<PublicFacilityModel>() on u.FacilityId equals f.Id
                        join r in session.Query<PublicReportModel>() on f.ReportId equals r.Id
                        where r.ReportId == reportId
                        select u).ToList<EmissionUnit>();
            }
        }

        /// <summary>
        /// True when no unit process belongs to the unit.
        /// </summary>
        public bool CanDelete(int id)
        {
            using (var session = GetSession())
            {
                return !session.Query<PublicUnitProcess>().Any(up => up.EmissionUnitId == id);
            }
        }
    }
}
