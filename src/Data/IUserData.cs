#region Using Directives

using System.Collections.Generic;
using Eltatra.Models;

#endregion

namespace Eltatra.Data
{
    /// <summary>
    /// Data interface for UserData extends generic interface for UserModel.
    /// </summary>
    public interface IUserData : IBaseData<UserModel>
    {
        /// <summary>
        /// Determines whether the given email already exists.
        /// </summary>
        /// <param name="email">user's email</param>
        /// <returns>true if email exists; otherwise false</returns>
        bool EmailExists(string email);

        /// <summary>
        /// Returns a count of users authorized for the facility, in relation to the given user.
        /// </summary>
        int GetAuthorizedUsers(int userId, int facilityId);

        /// <summary>
        /// Gets an instance of UserModel by the given email.
        /// </summary>
        /// <param name="email">user's email</param>
        /// <returns>instance of UserModel</returns>
        UserModel GetByEmail(string email);

        /// <summary>
        /// Gets a list of users by the given facility id.
        /// </summary>
        /// <param name="facId">the primary key of the facility</param>
        /// <returns>list of users</returns>
        IList<UserModel> GetFacilityUsers(int facId);

        /// <summary>
        /// True when the user's electronic signature has been verified; submission paths depend on
        /// this.
        /// </summary>
        bool IsElectronicSigVerified(int userId);

        /// <summary>
        /// Returns an integer count of the security questions the user has answered.
        /// </summary>
        int UserSecurityQuestionAnswered(int userId);
    }
}
