#region Using Directives

using System.Collections.Generic;
using NHibernate;
using Eltatra.Models;

#endregion

namespace Eltatra.Data
{
    /// <summary>
    /// Data interface for RoleData extends generic interface of UserRoleModel.
    /// </summary>
    public interface IRoleData : IBaseData<UserRoleModel>
    {
        /// <summary>
        /// Deletes instances of UserRoleModel containing the given user id using
        /// an existing nhibernate session.
        /// </summary>
        /// <param name="userId">the primary key of the user</param>
        /// <param name="session">nhibernate session</param>
        /// <param name="facilityId">the primary key of the facility, or null if Agency level</param>
        void DeleteUserRoles(ISession session, int userId, int facilityId);

        /// <summary>
        /// Gets a list of Agency roles by the given user id.
        /// </summary>
        /// <param name="userId">user id</param>
        /// <param name="facilityId">the primary key of the facility, or null if Agency level</param>
        /// <returns>list of roles</returns>
        List<AppUserRoleType> GetAgencyRoles(int userId, int facilityId);

        /// <summary>
        /// Gets a list of AppUserRoleType containing the given user id.
        /// </summary>
        /// <param name="userId">the primary key of the user</param>
        /// <returns>list of roles</returns>
        List<AppUserRoleType> GetByUserId(int userId);

        /// <summary>
        /// Gets a list of Facility roles by the given user id.
        /// </summary>
        /// <param name="userId">the primary key of the user</param>
        /// <param name="facilityId">the primary key of the facility, or null if Agency level</param>
        /// <returns>list of roles</returns>
        List<AppUserRoleType> GetFacilityRoles(int userId, int facilityId);
    
        /// <summary>
        /// Determines if last admin for an egncy or facility.
        /// </summary>
        /// <param name="session">nhibernate session</param>
        /// <param name="userId">the primary key of the user</param>
        /// <param name="facilityId">the primary key of the facility, or null if Agency level</param>
        /// <returns>true if last admin; otherwise false</returns>
        bool IsLastFacilityAdmin(ISession session, int userId, int facilityId);

        /// <summary>
        /// Saves or updates an instance of AppUser.
        /// 
        /// In the cases of changing a user role from my facility to my agency or 
        /// use the current facility role from me agency
        /// then we need to delete user role from facility for agency facility id. The system role
        /// will automatically have the correct lower roles. Once that is done we need to 
        /// save the roles
        /// </summary>
        /// <param name="session">nhibernate session</param>
        /// <param name="userId">the primary key of the user</param>
        /// <param name="facilityId">the primary key of the facility, or null if Agency level</param>
        /// <param name="list">list of roles</param>
        void SaveRoles(ISession session, int userId, int? facilityId, List<AppUserRoleType> list);
    }
}
