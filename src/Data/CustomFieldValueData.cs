/*
 * Reads custom field values through sessions it opens itself, and deletes or saves them through a
 * session the caller passes in, so the caller owns that session's lifetime and decides when its
 * changes are flushed or committed.
 */
using System.Collections.Generic;
using System.Linq;
using NHibernate;
using NHibernate.Linq;
using Eltatra.Models.CustomFields;
using Eltatra.Data;

namespace Eltatra.Data
{
    public class CustomFieldValueData : BaseData<CustomFieldEntityValue>
    {
        /// <summary>
        /// Gets the Custom Field Value
        /// </summary>
        /// <typeparam name="T">Type of Custom field</typeparam>
        /// <param name="entityId">id of entity</param>
        /// <param name="customFieldId">id of custom field</param>
        /// <returns>Custom field value</returns>
        public T Get<T>(int entityId, int customFieldId) where T : CustomFieldEntityValue
        {
            // Matches on both the entity id and the custom field id of the linked field value;
            // when no row matches, FirstOrDefault returns the default of T.
            using (var session = GetSession())
            {
                return session.Query<T>().Where(d => d.EntityId == entityId && d.FieldValue.CustomFieldId == customFieldId).FirstOrDefault();                
            }
        }

        /// <summary>
        /// Every custom field value of the agency release point.
        /// </summary>
        public List<AgencyReleasePointCustomFieldValue> GetReleasePointCustomFieldValues(int releasePointId)
        {
            using (var session = GetSession())
            {
                return session.Query<AgencyReleasePointCustomFieldValue>().Where(d => d.EntityId == releasePointId).ToList();
            }
        }

        /// <summary>
        /// Loads every value of type T for the entity and deletes each one; with no matching rows
        /// nothing is deleted.
        /// </summary>
        public void Delete<T>(ISession session, int entityId) where T : CustomFieldEntityValue
        {
            session.Query<T>().Where(d => d.EntityId == entityId).ForEach(x => session.Delete(x));
        }

        public void Delete<T>(ISession session, T entity) where T : CustomFieldEntityValue
        {
            session.Delete(entity);
        }

        /// <summary>
        /// SaveOrUpdate inserts a value that NHibernate treats as new and updates one it treats as
        /// existing, unlike Update below.
        /// </summary>
        public void UpdateOrSave<T>(ISession session, T entity) where T : CustomFieldEntityValue
        {
            session.SaveOrUpdate(entity);
        }

        public void Update<T>(ISession session, T entity) where T : CustomFieldEntityValue
        {
            session.Update(entity);
        }
    }
}
