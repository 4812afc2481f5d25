using System.Collections.Generic;
using System.Linq;

using NHibernate;
using Eltatra.Models;

using NHibernate.Linq;


namespace Eltatra.Data
{
    public class RoleData : BaseData<UserRoleModel>, IRoleData
    {
     
        /// <summary>
        /// True only when the user holds FacilityAdmin for this facility and is the sole holder,
        /// e.g. two admins give false.
        /// </summary>
        public bool IsLastFacilityAdmin(ISession session, int userId, int facilityId)
        {
            //currently ignores the other possibility that this is the longest user role threshold agency user
            var matches = session.Query<UserRoleModel>().Where(r => r.Role == AppUserRoleType.FacilityAdmin && r.FacilityId == facilityId);

            if (matches.Any(x => x.UserId == userId) && matches.Count() == 1)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Returns list of user roles that are not associated to a facility
        /// </summary>
        public List<AppUserRoleType> GetByUserId(int userId)
        {
            return Query<UserRoleModel>().Where(d => d.UserId == userId && d.FacilityId == null).Select(d=>d.Role).ToList();
        }

        /// <summary>
        /// Returns list of all user roles
        /// </summary>
        public List<AppUserRoleType> GetAllByUserId(int userId)
        {
            return Query<UserRoleModel>().Where(d => d.UserId == userId).Select(d => d.Role).ToList();
        }

        /// <summary>
        /// Returns list of roles for a user that are associated to a facility
        /// </summary>
        public List<AppUserRoleType> GetFacilityRoles(int userId, int facilityId)
        {
            // Roles are sorted in memory after loading, by the enum's underlying value.
            var roles = Query<UserRoleModel>().Where(d => d.UserId == userId && d.FacilityId.Value == facilityId).Select(d=>d.Role).ToList();
            var orderedRoles = roles.OrderBy(d=>d).ToList();
            return orderedRoles;
        }

        /// <summary>
        /// Returns list of roles for a user that are associated to an Agency (Null FacilityId)
        /// </summary>
        public List<AppUserRoleType> GetAgencyRoles(int userId, int facilityId)
        {
            // The facilityId argument is not used; only roles with no facility are returned.
            var roles = Query<UserRoleModel>().Where(d => d.UserId == userId && d.FacilityId.Value == null).Select(d => d.Role).ToList();
            var orderedRoles = roles.OrderBy(d => d).ToList();
            return orderedRoles;
        }

        /// <summary>
        /// Method for passing all user roles new
        /// </summary>
        public void SaveRoles(ISession session, int userId, int? facilityId, List<AppUserRoleType> list)
        {
            // Existing roles are deleted before the new list is saved, so the list replaces, not
            // merges, the user's roles.
            var sql = "DELETE FROM SEC_USER_ROLE WHERE SEC_USER_ID=:userId";

            // A null or non-positive facility id limits the delete to the user's agency roles.
            if (facilityId.HasValue && facilityId > 0)
            {
                sql += " AND FAC_SITE_ID=:facId";
            }
            else
            {
                sql += " AND FAC_SITE_ID IS NULL";
            }


            var query = session.CreateSQLQuery(sql);

            query.SetInt32("userId", userId);
            if (facilityId.HasValue && facilityId > 0)
            {
                query.SetInt32("facId", (int)facilityId);
            }
            query.ExecuteUpdate();

            foreach (var role in list)
            {

                var model = new UserRoleModel();
                // Zero or negative facility ids are stored as null, making the saved roles agency
                // roles.
                model.FacilityId = facilityId.HasValue && facilityId > 0 ? facilityId : null;
                model.Role = role;
                model.UserId = userId;

                session.Save(model);

            }


        }

        /// <summary>
        /// Deletes user roles
        /// </summary>
        public void DeleteUserRoles(ISession session, int userId, int facilityId)
        {
            // Roles are read outside the given session, then deleted through it one by one.
            var list = Query<UserRoleModel>().Where(d => d.UserId == userId && d.FacilityId.Value == facilityId).ToList();
            foreach (var item in list)
            {
                Delete(item, session);
            } 
        }
    }
}
