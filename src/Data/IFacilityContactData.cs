#region Using Directives

using System.Collections.Generic;
using NHibernate;
using Eltatra.Models;

#endregion

namespace Eltatra.Data
{
    /// <summary>
    /// Data interface for FacilityContactData
    /// </summary>
    public interface IFacilityContactData : IBaseData
    {
        /// <summary>
        /// Gets instance of FacilityContactModel containing the given facility id and type.
        /// </summary>
        /// <param name="facilityId">the primary key of the facility</param>
        /// <param name="type">the type of facility contact</param>
        /// <returns>instance of FacilityContactModel</returns>
        FacilityContactModel GetFacilityContact(int facilityId,
            FacilityContactType type);

        /// <summary>
        /// Saves an instances of FacilityContacts using the given nhibernate session and
        /// facility id by creating instances of FacilityContact for relationship.
        /// </summary>
        /// <param name="session">nhibernate session</param>
        /// <param name="facilityId">the primary key of the facility</param>
        /// <param name="contacts">array of facility contacts</param>
        void SaveFacilityContacts(ISession session, int facilityId,
            params FacilityContact[] contacts);

        /// <summary>
        /// Generic method to get all facility contacts by the given facility id.
        /// It returns a subclasses using Linq GetAll<T>.
        /// 
        /// Translates to "from FacilityContactModel where FacilityId = @facilityId"
        /// 
        /// </summary>
        /// <typeparam name="T">type that extends FacilityContactModel</typeparam>
        /// <param name="facilityId">the primary key of the facility</param>
        /// <returns>list of FacilityContactModel</returns>
        List<T> GetAllFacilityContacts<T>(int facilityId)
            where T : FacilityContactModel;
    }
}
