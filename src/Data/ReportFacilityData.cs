/*
 * Finds the facility record for a report by joining facility rows to public report rows on the
 * public report's Id.
 */
using System.Linq;

using Eltatra.Models;

namespace Eltatra.Data
{
    [System.Obsolete("Moved to FacilityData Object")]
    public class ReportFacilityData : BaseData<PublicFacilityModel>, IReportFacilityData
    {
        public PublicFacilityModel GetReportFacility(int reportId)
        {
            // FirstOrDefault returns null when no public report carries the given ReportId.
            return (from d in Query<PublicFacilityModel>()
                    join pRpt in Query<PublicReportModel>()
                    on d.ReportId equals pRpt.Id
                    where pRpt.ReportId == reportId
                    select d).FirstOrDefault();
        }
    }
}
