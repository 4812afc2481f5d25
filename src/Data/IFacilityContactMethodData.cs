#region Using Directives

using System.Collections.Generic;
using NHibernate;
using Eltatra.Models;

#endregion

namespace Eltatra.Data
{
    /// <summary>
    /// Data interface for FacilityContactMethodData
    /// </summary>
    public interface IFacilityContactMethodData
    {
        /// <summary>
        /// Gets a list of FacilityContactMethodModel containing the given FacilityContactModel id.
        /// </summary>
        /// <param name="contactId">the primary key of FacilityContactModel</param>
        /// <returns>list of FacilityContactMethodModel</returns>
        List<FacilityContactMethodModel> GetFacilityContactMethods(int contactId);

        /// <summary>
        /// Saves instances of contact methods using an existing session and the given contact.
        /// </summary>
        /// <param name="session">nhibernate session</param>
        /// <param name="contact">FacilityContact instance containing instances of FacilityContactMethodModel</param>
        void SaveFacilityContactMethods(ISession session, FacilityContact contact);

        /// <summary>
        /// Deletes all FacilityContactMethodModel instances containing the given facility id.
        /// </summary>
        /// <param name="facilityId">the primary key of the facility</param>
        /// <param name="session">nhibernate session</param>
        /// <returns>an integer value of the number of deleted rows</returns>
        int DeleteContactMethodsByFacility(int facilityId, ISession session);
    }
}
