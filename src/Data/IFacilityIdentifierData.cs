#region Using Directives

using NHibernate;

#endregion

namespace Eltatra.Data
{
    /// <summary>
    /// Data interface for FacilityIdentifierData
    /// </summary>
    public interface IFacilityIdentifierData : IBaseData
    {
        /// <summary>
        /// Deletes all FacilityIdentifierModel instances containing the given facility id.
        /// </summary>
        /// <param name="facilityId">the primary key of the facility</param>
        /// <param name="session">nhibernate session</param>
        /// <returns>true if deleted; otherwise false</returns>
        bool DeleteAllByFacility(int facilityId, ISession session);
    }
}
