/*
 * Reads open amendment requests; a request counts as pending while both its closing user and its
 * closing date are null. Each method opens its own session and disposes it before returning, so
 * callers receive fully loaded lists, counts or dates.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NHibernate.Linq;
using Eltatra.Models;
using NHibernate;
using Spring.Data.Common;
using System.Data;

namespace Eltatra.Data
{
    public class AmendmentRequestData : BaseData<BaseIdentityModel>
    {
        public int GetPendingRequestsCount()
        {
            using (ISession session = GetSession())
            {
                // The nullable cast lets the closing date be tested for null within the query.
                return session.Query<AmendmentRequestModel>().Where(a => a.ClosedByUserId == null && (DateTime?)a.ClosedDate == null)
                    .Count();
            }
        }

        public List<AmendmentRequestModel> GetPendingRequests()
        {
            using (ISession session = GetSession())
            {
                return session.Query<AmendmentRequestModel>().Where(a => a.ClosedByUserId == null && (DateTime?)a.ClosedDate == null)
                    .ToList();
            }
        }

        public DateTime? HasPendingRequest(int reportId)
        {
            using (ISession session = GetSession())
            {
                var requestDates = session.Query<AmendmentRequestModel>().Where(d => d.ReportId == reportId 
                    && d.ClosedByUserId == null && (DateTime?)d.ClosedDate == null).Select(d => d.RequestDate);
                // Yields null when the report has no pending request, and otherwise the first
                // matching request date; no ordering is applied, so with several pending requests
                // the database decides which one comes first.
                if (requestDates.Count() == 0)
                {
                    return null;
                }
                else
                    return requestDates.First();
            }
        }

    }
}
