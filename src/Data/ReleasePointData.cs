/*
 * Base for release point data services. GetMasterReleasePoints lists a facility's release points
 * only when that facility is flagged as master.
 */
namespace Eltatra.Data
{
    using System.Collections.Generic;
    using System.Linq;
    using Models;
    using NHibernate.Linq;

    public abstract class ReleasePointData<T> : BaseData<T> where T : ReleasePoint
    {
        public List<ReleasePoint> GetMasterReleasePoints(int facilityId)
        {
            using (var session = this.GetSession())
            {
                // This always queries AgencyReleasePoint, whatever T is. If the facility's
                // IsMaster is not true, the join leaves nothing and the list is empty. Example:
                // facility 3 with IsMaster false yields an empty list even when it has release
                // points.
                var masterReleasePoints = session.Query<AgencyReleasePoint>()
                    .Join(
                        session.Query<AgencyFacilityModel>(),
                        r => r.FacilityId,
                        f => f.Id,
                        (r, f) => new { r, f })
                    .Where(rf => facilityId == rf.r.FacilityId && rf.f.IsMaster == true)
                    .Select(rf => rf.r)
                    .Distinct()
                    .ToList<ReleasePoint>();

                return masterReleasePoints;
            }
        }
    }
}
