/*
 * Reads and deletes links between unit processes and release points. The generic methods query
 * whichever UnitProcessReleasePoint subtype the caller names, each with its own session. The two
 * delete methods run raw SQL on a session the caller passes in, so they take part in whatever
 * transaction that session holds.
 */
using System.Collections.Generic;
using System.Linq;
using System.Web;
using Eltatra.Models;
using FluentNHibernate.Utils;
using NHibernate.Linq;
using NHibernate.SqlCommand;
using FluentNHibernate.Data;
using NHibernate;
using NHibernate.Criterion;
using NHibernate.Transform;
using Spring.Context;
using Spring.Data.NHibernate;

namespace Eltatra.Data
{
    public class UnitProcessReleasePointData : BaseData<UnitProcessReleasePoint>, IUnitProcessReleasePointData
    {
        public T GetUnitProcessReleasePoint<T>(int unitProcessId)
            where T : UnitProcessReleasePoint
        {
            using (var session = GetSession())
            {
                // Returns the first link for the process, or null when it has none. No order is
                // given, so when there are several links, which one comes back is not fixed.
                var result =  session.Query<T>().Where(d => d.UnitProcessId == unitProcessId)
                                                         .FirstOrDefault();
                return result;
            }
        }

        public List<T> GetUnitProcessReleasePoints<T>(int unitProcessId) where T : UnitProcessReleasePoint
        {
            using (var session = GetSession())
            {
                return session.Query<T>().Where(d => d.UnitProcessId == unitProcessId).Distinct().ToList<T>();
            }
        }

        public List<T> GetUnitProcessesByReleasePoint<T>(int releasePointId) where T : UnitProcessReleasePoint
        {
            using (var session = GetSession())
            {
                var unitProcessList = session.Query<T>().Where(up => up.ReleasePointId == releasePointId);
                return unitProcessList.ToList<T>();
            }
        }

        public bool DeleteAllAgencyByUnitProcess(int unitProcessId, ISession session)
        {
            var query = session.CreateSQLQuery(@"DELETE from M_UNIT_PROC_REL_PT where UNIT_PROC_ID = :unitProcessId");
            query.SetInt32("unitProcessId",unitProcessId);
            // True only when at least one row was removed. A process with no links yields false,
            // not an error.
            return query.ExecuteUpdate() > 0;
        }
        

        public bool DeleteAllByUnitProcess(int unitProcessId, ISession session)
        {
            // Same as the delete above, but against the P_ table.
            var query = session.CreateSQLQuery(@"DELETE from P_UNIT_PROC_REL_PT where UNIT_PROC_ID = :unitProcessId");
            query.SetInt32("unitProcessId",unitProcessId);
            return query.ExecuteUpdate() > 0;
        }

        
    }
}
