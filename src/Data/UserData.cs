using System.Collections.Generic;
using System.Linq;
using NHibernate;
using NHibernate.Linq;
using Eltatra.Models;

namespace Eltatra.Data
{
    /// <summary>
    /// Reads users (SEC_USER) by e-mail, by facility role and by their signature state.
    /// </summary>
    public class UserData : BaseData<UserModel>, IUserData
    {
        /// <summary>
        /// The e-mail is the user name; the match ignores case.
        /// </summary>
        public bool EmailExists(string email)
        {
            using (ISession session = GetSession())
            {
                return session.Query<UserModel>().Any(u => u.Email.ToLower() == email.ToLower());
            }
        }

        /// <summary>
        /// Counts the other users that hold a role on the facility.
        /// </summary>
        public int GetAuthorizedUsers(int userId, int facilityId)
        {
            using (ISession session = GetSession())
            {
                return session.Query<UserRoleModel>().Where(r => r.FacilityId == facilityId && r.UserId != userId)
                    .Select(r => r.UserId).Distinct().Count();
            }
        }

        /// <summary>
        /// Null when no user has this e-mail; the match ignores case.
        /// </summary>
        public UserModel GetByEmail(string email)
        {
            using (ISession session = GetSession())
            {
                return session.Query<UserModel>().Where(u => u.Email.ToLower() == email.ToLower()).FirstOrDefault();
            }
        }

        /// <summary>
        /// Users holding at least one role on the facility, ordered by name.
        /// </summary>
        public IList<UserModel> GetFacilityUsers(int facId)
        {
            using (ISession session = GetSession())
            {
                var userIds = session.Query<UserRoleModel>().Where(r => r.FacilityId == facId).Select(r => r.UserId);
                return session.Query<UserModel>().Where(u => userIds.Contains(u.Id)).OrderBy(u => u.FullName).ToList();
            }
        }

        public bool IsElectronicSigVerified(int userId)
        {
            using (ISession session = GetSession())
            {
                return session.Query<UserModel>().Where(u => u.Id == userId).Select(u => u.IsElectronicSigVerified).FirstOrDefault();
            }
        }

        /// <summary>
        /// Counts the user's security answers still in force (no end date).
        /// </summary>
        public int UserSecurityQuestionAnswered(int userId)
        {
            using (ISession session = GetSession())
            {
                return session.Query<UserAnswerModel>().Count(a => a.UserId == userId && a.EndDate == null);
            }
        }
    }
}
