/*
 * Reads and replaces the contact methods of one facility contact. Replacing deletes all of the
 * contact's P_CNTCT_MTHD rows by raw SQL, then inserts each method that has a value. A separate
 * call deletes the methods of every contact at a facility.
 */
using System.Collections.Generic;
using System.Linq;
using NHibernate;
using Eltatra.Models;
using NHibernate.Linq;

namespace Eltatra.Data {
    public class FacilityContactMethodData : BaseData<PublicFacilityContactMethod>, IFacilityContactMethodData {
        public List<FacilityContactMethodModel> GetFacilityContactMethods(int contactId) {
            return (from fcm in GetSession().Query<PublicFacilityContactMethod>() where fcm.UserId == contactId orderby fcm.Index select fcm).ToList<FacilityContactMethodModel>();
        }

        public void SaveFacilityContactMethods(ISession session, FacilityContact contact) {
            session.CreateSQLQuery("DELETE FROM P_CNTCT_MTHD WHERE FAC_CNTCT_ID=:userId").SetInt32("userId", contact.Id).ExecuteUpdate();
            foreach(var method in contact.Contacts) {
                // Id is reset to 0 and UserId is pointed at the contact before saving, because the
                // old rows were just deleted.
                method.Id = 0;
                method.UserId = contact.Id;
                // Methods with an empty value are not saved, so a replace drops them.
                if(!string.IsNullOrEmpty(method.Value)) {
                    session.Save(method);
                }
            }
        }

        public int DeleteContactMethodsByFacility(int facilityId, ISession session) {
            // Returns the number of rows deleted. The subquery joins contacts to their methods, so
            // it matches only contacts of the facility that have at least one method.
            return
                session.CreateSQLQuery(
                        @"DELETE FROM P_CNTCT_MTHD WHERE FAC_CNTCT_ID IN 
                                            (SELECT fc.FAC_CNTCT_ID FROM P_FAC_CNTCT fc, P_CNTCT_MTHD cm WHERE fc.FAC_CNTCT_ID = cm.FAC_CNTCT_ID AND fc.FAC_SITE_ID=:facilityId)")
                    .SetInt32("facilityId", facilityId)
                    .ExecuteUpdate();
        }
    }
}
