/*
 * Reads and replaces a facility's contacts through NHibernate. SaveFacilityContacts runs in the
 * caller's session: it first deletes all of the facility's contact rows with raw SQL, then saves
 * each named person. The read methods open their own short session and order results by Index.
 */
using System.Collections.Generic;
using Eltatra.Models;
using System;
using System.Linq;
using NHibernate;
using NHibernate.Linq;

namespace Eltatra.Data
{
    /// <summary>
    /// Data access layer to <see cref="Eltatra.Models.FacilityContact"/> in the Agency service level.
    /// </summary>
    public class AgencyFacilityContactData : BaseData<AgencyFacilityContact>, IFacilityContactData
    {


        public void SaveFacilityContacts(ISession session, int facilityId, params FacilityContact[] contacts)
        {
            // The delete runs before the null check, so passing no contacts still clears every
            // contact of the facility.
            session.CreateSQLQuery("DELETE FROM M_FAC_CNTCT WHERE FAC_SITE_ID=:facilityId")
                        .SetInt32("facilityId", facilityId)
                        .ExecuteUpdate();

            if (contacts != null) {
                foreach (var contact in contacts) {
                    // Null contacts, contacts without a Person, and persons with a null or empty
                    // Name are skipped; they are not saved.
                    if (contact != null && contact.Person != null) {
                        if (!string.IsNullOrEmpty(contact.Person.Name)) {
                            // Id is reset to 0 and the facility ID reassigned before SaveOrUpdate,
                            // after the old rows are gone.
                            contact.Person.Id = 0;
                            contact.Person.FacilityId = facilityId;

                            session.SaveOrUpdate(contact.Person);
                        }
                    }
                }
            }
        }



        public FacilityContactModel GetFacilityContact(int facilityId, FacilityContactType type)
        {
            using (var session = GetSession()) {
                // Returns the contact of that type with the lowest Index, or null if the facility
                // has none.
                return session.Query<FacilityContactModel>().Where(d => d.FacilityId == facilityId && d.Type == type).OrderBy(d => d.Index).FirstOrDefault<FacilityContactModel>();
            }
        }

        public List<T> GetAllFacilityContacts<T>(int facilityId) where T : FacilityContactModel
        {
            using (var session = GetSession()) {
                // The type parameter picks which FacilityContactModel type is queried; the list is
                // empty when nothing matches.
                return session.Query<T>().Where(d => d.FacilityId == facilityId).OrderBy(d => d.Index).ToList<T>();
            }
        }
    }
}
