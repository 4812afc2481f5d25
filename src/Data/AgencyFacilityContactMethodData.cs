/*
 * Reads and replaces the contact methods of facility contacts, stored in M_CNTCT_MTHD and keyed by
 * contact ID. Saving deletes every method of one contact and then saves the contact's non-empty
 * methods in the caller's session. DeleteContactMethodsByFacility removes the methods of all of a
 * facility's contacts at once.
 */
using System;
using System.Collections.Generic;
using NHibernate.Linq;
using Eltatra.Models;
using NHibernate;
using System.Linq;

namespace Eltatra.Data
{
    /// <summary>
    /// Data access layer to <see cref="Eltatra.Models.FacilityContactMethodModel"/> in the Agency service level.
    /// </summary>
    public class AgencyFacilityContactMethodData : BaseData<AgencyFacilityContactMethod>, IFacilityContactMethodData
    {
        /// <summary>
        /// Loads all facility contact numbers by person contact ID
        /// </summary>
        /// <param name="contactId">Person contact ID</param>
        /// <returns>list of contact numbers from the given ID</returns>
        public List<FacilityContactMethodModel> GetFacilityContactMethods(int contactId)
        {
            using (var session = GetSession()) {
                // UserId holds the owning contact's Id, so contactId here is a contact ID.
                return session.Query<AgencyFacilityContactMethod>().Where(d => d.UserId == contactId).OrderBy(d => d.Index).ToList<FacilityContactMethodModel>();
            }
        }

        public void SaveFacilityContactMethods(ISession session, FacilityContact contact)
        {
            // contact.Id must already be that of the stored contact, because both this delete and
            // the new links use it.
            session.CreateSQLQuery("DELETE FROM M_CNTCT_MTHD WHERE FAC_CNTCT_ID=:userId")
                   .SetInt32("userId", contact.Id)
                   .ExecuteUpdate();

            // Every item in contact.Contacts must be an AgencyFacilityContactMethod, or the cast
            // throws.
            foreach (AgencyFacilityContactMethod numberModel in contact.Contacts) {
                numberModel.Id = 0;
                numberModel.UserId = contact.Id;

                Log.Info(string.Format("Saving object: {0}", numberModel.GetType().Name));
                // Methods with an empty Value are logged but never saved, so the delete above
                // drops them.
                if (!string.IsNullOrEmpty(numberModel.Value)) {
                    session.Save(numberModel);
                }
            }
        }

        public int DeleteContactMethodsByFacility(int facilityId, ISession session)
        {
            // The subquery joins contacts to their methods for the facility, and the call returns
            // the number of rows deleted, or 0 when there are none.
            return session.CreateSQLQuery(@" DELETE FROM M_CNTCT_MTHD WHERE FAC_CNTCT_ID IN 
                                            (SELECT fc.FAC_CNTCT_ID FROM M_FAC_CNTCT fc, M_CNTCT_MTHD cm WHERE fc.FAC_CNTCT_ID = cm.FAC_CNTCT_ID AND fc.FAC_SITE_ID=:facilityId)")
                                        .SetInt32("facilityId", facilityId)
                                        .ExecuteUpdate();
        }
    }
}
