#region Using Directives

using NHibernate;
using Eltatra.Models;

#endregion

namespace Eltatra.Data
{
    /// <summary>
    /// Data interface for FacilitySiteAddressData
    /// </summary>
    public interface IFacilitySiteAddressData : IBaseData
    {
        /// <summary>
        /// Gets an instance of FacilityAddressModel containing the given facility id 
        /// and type of FacilityAdressType.Site.
        /// </summary>
        /// <param name="facilityId">the primary key of the facility</param>
        /// <returns>instance of FacilityAddressModel</returns>
        FacilityAddressModel GetFacilitySiteAddress(int facilityId);

        /// <summary>
        /// Updates the site address of the given facility id using an existing nhibernate session.
        /// </summary>
        /// <param name="session">nhibernate session</param>
        /// <param name="facilityId">the primary key of the facility</param>
        /// <param name="address">model instance of FacilityAddressModel</param>
        void UpdateSiteAddress(ISession session, int facilityId, FacilityAddressModel address);
    }
}
