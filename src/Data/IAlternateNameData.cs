using NHibernate;
using Eltatra.Models;

namespace Eltatra.Data
{
    /// <summary>
    /// Data interface for facility alternate names.
    /// </summary>
    public interface IAlternateNameData : IBaseData<AlternateName>
    {
        /// <summary>
        /// Deletes every alternate name of the facility in the caller's session; true if any was deleted.
        /// </summary>
        bool DeleteAllByFacility(int facilityId, ISession session);
    }
}
