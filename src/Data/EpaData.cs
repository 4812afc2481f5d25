/*
 * Looks up EpaBaseObject subtypes by their Code and passes save, update and delete calls straight
 * to the caller's NHibernate session. The code lookup either opens and disposes its own session or
 * runs on a supplied one. The write methods always use the session they are given, so flushing and
 * transactions are left to the caller.
 */
using System.Linq;
using NHibernate;
using Eltatra.Models;
using NHibernate.Linq;

namespace Eltatra.Data {
    public class EpaData : BaseData<EpaBaseObject> {

        public T GetEpaObject<T>(string code) where T : EpaBaseObject{
            using (var session = GetSession()) {
                // FirstOrDefault gives null when no row has the code; if several rows share it, no
                // order is set, so which one comes back is not fixed.
                return session.Query<T>().Where(d => d.Code == code).FirstOrDefault();
            }
        }

        public T GetEpaObject<T>(ISession session, string code) where T : EpaBaseObject {
            return session.Query<T>().Where(d => d.Code == code).FirstOrDefault();
        }

        public void SaveOrUpdate<T>(ISession session, T entity) where T:EpaBaseObject {
            session.SaveOrUpdate(entity);
        }

        public void Update<T>(ISession session, T entity) where T : EpaBaseObject {
            session.Update(entity);
        }

        public void Delete<T>(ISession session, T entity) where T : EpaBaseObject {
            session.Delete(entity);
        }

    }
}
