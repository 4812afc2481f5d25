using Eltatra.Models;
using Spring.Data.Common;
using NHibernate;

namespace Eltatra.Data
{
    /// <summary>
    /// Data Access Layer (DAL) for the <see cref="Eltatra.Models.AgencyFacilityCommentModel"/>.
    /// </summary>
    public class AgencyFacilityCommentData : BaseData<AgencyFacilityCommentModel>, IFacilityCommentData
    {
    }
}
