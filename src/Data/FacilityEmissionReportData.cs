using NHibernate;
using NHibernate.Linq;
using Eltatra.Models;
using NHibernate.Transform;

namespace Eltatra.Data
{
    /// <summary>
    /// Data access for PublicReportModel; all behaviour comes from BaseData.
    /// </summary>
    public class FacilityEmissionReportData : BaseData<PublicReportModel>, IFacilityEmissionReportData
    {
    }
}
