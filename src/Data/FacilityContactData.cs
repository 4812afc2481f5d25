/*
 * Stores and reads a facility's contacts, ordered by Index. Saving replaces the whole set: it
 * deletes every P_FAC_CNTCT row for the facility by raw SQL, then saves each named contact person,
 * tagged with the facility id, in the caller's session.
 */
using System.Collections.Generic;
using System.Linq;
using NHibernate;
using NHibernate.Linq;
using Eltatra.Models;

namespace Eltatra.Data {
    public class FacilityContactData : BaseData<FacilityContactModel>, IFacilityContactData {
        public void SaveFacilityContacts(ISession session, int facilityId, params FacilityContact[] contacts) {
            // The delete runs before any insert, so passing null or no contacts clears the
            // facility.
            session.CreateSQLQuery("DELETE FROM P_FAC_CNTCT WHERE FAC_SITE_ID=:facilityId").SetInt32("facilityId", facilityId).ExecuteUpdate();
            if (contacts != null) {
                foreach (var contact in contacts)
                {
                    // Null entries, entries with no Person and persons with an empty name are
                    // skipped.
                    if (contact != null && contact.Person != null && !string.IsNullOrEmpty(contact.Person.Name))
                    {
                        contact.Person.FacilityId = facilityId;
                        session.Save(contact.Person);
                    }
                }
            }
        }

		public FacilityContactModel GetFacilityContact(int facilityId, FacilityContactType type) {
			// Returns the contact of that type with the lowest Index, or null when there is none.
			return (from c in (from p in GetSession().Query<FacilityContactModel>() where p.FacilityId == facilityId && p.Type == type orderby p.Index select p) select c).FirstOrDefault();
		}

        public List<T> GetAllFacilityContacts<T>(int facilityId) where T :FacilityContactModel
        {
            return (from c in (from p in GetSession().Query<T>() where p.FacilityId == facilityId orderby p.Index select p) select c).ToList();
        }
    }
}
