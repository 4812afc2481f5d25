using System.Collections.Generic;
using System.Linq.Expressions;
using NHibernate.Criterion;
using Eltatra.Data;
using Eltatra.Models;
using Spring.Validation;
using Eltatra.Security;
using Eltatra.Models.ErrorHandling;
using Eltatra.Utility;
using Eltatra.Validation.Spring;
using System.Resources;

namespace Eltatra.Service {
	/// <summary>
	/// User account service covering login, passwords, roles per facility, and notification mail
	/// built from templates.
	/// </summary>
	public interface IUserService : IBaseService {

		/// <summary>
		/// Authenticates the credentials and returns the matching user model.
		/// </summary>
		UserModel AuthUser(SimpleAuthModel auth);

		UserModel ChangePassword(int id, string password);

		/// <summary>
		/// cntrlUri is passed so links in the account-creation mail can be built; facilityId is
		/// null for users without a facility.
		/// </summary>
		void CreateUser(UserModel obj, int? facilityId, string cntrlUri);

		/// <summary>
		/// Removes only the roles the user holds at the given facility.
		/// </summary>
		void DeleteUserRoles(int userId, int facilityId);

		void DeleteUser(int userId);

		/// <summary>
		/// Sends the forgot-password mail for the given address, using cntrlUri for links.
		/// </summary>
		void Forgot(string email, string cntrlUri);

		UserModel GetUser(int id);

		/// <summary>
		/// Get user by its ID, but with the roles only for the current selected facility.
		/// </summary>
		/// <param name="id">Id of the user.</param>
		/// <param name="currentFacilityId">The id of the facility.</param>
		/// <returns>the user with only the current selected fcility roles.</returns>
		UserModel GetUser(int id, int currentFacilityId);

		List<UserModel> GetUsers();

		List<UserModel> GetAgencyUsers();

		List<UserModel> GetFacilityUsers();
		PasswordData PasswordData { get; set; }

		/// <summary>
		/// Gets or sets the Password Forgot Template. This is the template used
		/// in sending email to the user when he/she clicks on forgot link.
		/// </summary>
		/// <value>The Password Forgot Template.</value>
		string PasswordForgotTemplate { get; set; }

		/// <summary>
		/// Gets or sets the Password Reset Template. This is the template used
		/// in sending email to the user when the password for that user is reset
		/// by the admin.
		/// </summary>
		/// <value>The Password Reset Template.</value>
		string PasswordResetTemplate { get; set; }

		/// <summary>
		/// Resets the user's account status.
		/// </summary>
		void ResetUserStatus(int id);

		/// <summary>
		/// Gets or sets the Role data to be used in this service.
		/// </summary>
		/// <value>The Role data.</value>
		RoleData RoleData { get; set; }

		/// <summary>
		/// Applies changes in the scope of one facility and returns the updated user.
		/// </summary>
		UserModel UpdateFacilityUser(UserModel user, int facilityId);

		void UpdateUser(UserModel obj, int? facilityId);

		/// <summary>
		/// Applies profile changes to the given user and returns the result.
		/// </summary>
		UserModel UpdateUserProfile(UserModel user, UserModel profile);
		UserAnswerData UserAnswerData { get; set; }
		UserContactData UserContactData { get; set; }

		/// <summary>
		/// Gets or sets the User Create Template. This is the template used
		/// in sending email to the user when a new account is created.
		/// </summary>
		/// <value>The User Create Template.</value>
		string UserCreateTemplate { get; set; }

		/// <summary>
		/// Gets or sets the User Security Question list size. This
		/// determines how many users were included on the security
		/// questions drop down list.
		/// </summary>
		/// <value>The size.</value>
		int UserSecQuestionListSize { get; set; }

		/// <summary>
		/// Gets or sets the User security question prefix to be used
		/// for hashing cookie values.
		/// </summary>
		string UserSecQuestionPrefix { get; set; }

		/// <summary>
		/// Sets the account status explicitly, whereas ResetUserStatus takes only an id.
		/// </summary>
		void UpdateUserStatus(int userId, EltatraUserStatusType status);
	}
}
