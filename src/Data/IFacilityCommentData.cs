#region Using Directives

using NHibernate;
using Eltatra.Models;

#endregion

namespace Eltatra.Data
{
    /// <summary>
    /// Data interface for FacilityCommentData extends base data interface of 
    /// AgencyFacilityCommentModel.
    /// </summary>
    public interface IFacilityCommentData : IBaseData<AgencyFacilityCommentModel>
    {
        /// <summary>
        /// Deletes all instances of AgencyFacilityComment containing the given facility id.
        /// </summary>
        /// <param name="facilityId">the primary key of the facility</param>
        /// <param name="session">nhibernate session</param>
        /// <returns>an integer value of the number of deleted rows</returns>
        int DeleteAllByFacility(int facilityId, ISession session);
    }
}
