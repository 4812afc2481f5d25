/*
 * Reads and closes a user's password records, where a record with no On value counts as current.
 */
using System;
using System.Linq;
using NHibernate;
using Eltatra.Models;
using NHibernate.Transform;
using NHibernate.Linq;
using NHibernate.Criterion;

namespace Eltatra.Data
{
    public class PasswordData : BaseData<SimplePasswordModel>
    {
        public string GetCurrent(int userId)
        {
            // Returns the password of the first record that is still open, or null if the user has
            // none.
            return GetSession().Query<SimplePasswordModel>()
                .Where(d => d.UserId == userId && d.On == null)
                .Select(d => d.Password)
                .FirstOrDefault();
        }

        public void EndAllPassword(ISession session, int userId)
        {
            // Loads all of the user's records and stamps each open one with the current time. Each
            // change is saved through the caller's session, so records that are already closed
            // keep their original time.
            var list = session.Query<SimplePasswordModel>().Where(d => d.UserId == userId).ToList();
            foreach (var d in list)
            {
                if (!d.On.HasValue)
                {
                    d.On = DateTime.Now;
                    Update(d, session);
                }
            }
        }
    }
}
