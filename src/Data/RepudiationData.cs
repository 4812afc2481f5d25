/*
 * Counts and lists repudiation requests that are still open, and counts a report's documents that
 * await repudiation. Each method opens its own session and finishes its query before the session
 * is disposed.
 */
using System.Linq;
using NHibernate.Linq;

using Eltatra.Models;
using System.Collections.Generic;

namespace Eltatra.Data
{
    public class RepudiationData : BaseData<BaseIdentityModel>
    {
        public int GetPendingRepudiationsCount()
        {
            using (var session = GetSession())
            {
                // A request is pending only while both its closing user and its closing date are
                // null; setting either one drops it from the count.
                return session.Query<RepudiateRequestModel>().Count(r => r.ClosedByUserId == null && r.ClosedDate == null);
            }
        }

        public List<RepudiateRequestModel> GetPendingRepudiations()
        {
            using (var session = GetSession())
            {
                // ToList runs the query inside the using block, so the list is filled before the
                // session closes.
                return session.Query<RepudiateRequestModel>().Where(r => r.ClosedByUserId == null && r.ClosedDate == null).ToList();
            }
        }

        public int GetPendingRepudiationsCount(int reportId)
        {
            using (var session = GetSession())
            {
                // This overload counts submission documents rather than request rows: distinct ids
                // with status RepudiationRequested for the report, or zero when none match.
                var pending = session.Query<SubmissionDocumentModel>()
                    .Where(d => d.ReportId == reportId && d.Status == SubmissionDocumentStatus.RepudiationRequested)
                    .Select(d => d.Id).Distinct().Count();

                return pending;
            }
        }
    }
}
