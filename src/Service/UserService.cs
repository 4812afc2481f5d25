/*
 * Manages user accounts through data-access objects that are injected as properties. It creates,
 * loads, updates and soft-deletes users, checks passwords against one-way hashes, checks
 * challenge-question answers, and changes account status with an email and an audit event. Init
 * checks the injected dependencies and template names, and fills the static question list from
 * exposed properties. Failed password and question attempts increment counters on the user;
 * reaching the configured maximum locks the account through UpdateUserStatus, signs the caller out
 * and throws AccountLockedException. Security questions and answers are stored encrypted and held
 * decrypted in memory after loading.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Eltatra.Data;
using Eltatra.Models;
using Eltatra.Models.ErrorHandling;
using Eltatra.Utility;
using NHibernate;
using System.Web;
using System.Web.Security;

namespace Eltatra.Service
{
	/// <summary>
	/// Dependencies, template names and limits are set through public properties and then checked
	/// by Init.
	/// </summary>
	public class UserService : BaseService, IUserService
	{
		#region Mutators
		public RoleData RoleData { get; set; }

		public UserContactData UserContactData { get; set; }

		public UserAnswerData UserAnswerData { get; set; }

		public PasswordData PasswordData { get; set; }

		public void Init()
		{
			// Base initialization runs before the checks below.
			base.Init();

			ArgumentValidationUtility.ThrowOnNull(UserData, "UserData");
			ArgumentValidationUtility.ThrowOnNull(RoleData, "RoleData");
			ArgumentValidationUtility.ThrowOnNull(UserContactData, "UserContactData");
			ArgumentValidationUtility.ThrowOnNull(UserAnswerData, "UserAnswerData");
			ArgumentValidationUtility.ThrowOnNull(PasswordData, "PasswordData");
			// Only these four templates are checked here; the four account-status templates used
			// by UpdateUserStatus are not.
			ArgumentValidationUtility.ThrowOnEmpty(UserCreateTemplate, "UserCreateTemplate");
			ArgumentValidationUtility.ThrowOnEmpty(PasswordResetTemplate, "PasswordresetTemplate");
			ArgumentValidationUtility.ThrowOnEmpty(PasswordForgotTemplate, "PasswordForgotTemplate");
			ArgumentValidationUtility.ThrowOnEmpty(SecurityQuestionsResetTemplate, "SecurityQuestionsResetTemplate");
			ArgumentValidationUtility.ThrowOnNull(EmailUtility, "EmailUtility");
			// The size must not be 0.
			ArgumentValidationUtility.ThrowOnDefault(UserSecQuestionListSize, "UserSecQuestionListSize");
			ArgumentValidationUtility.ThrowOnEmpty(UserSecQuestionPrefix, "UserSecQuestionPrefix");

			// The list is static, so it is filled by the first Init on any instance while it is
			// empty, and later calls skip this block. Index 0 is an empty entry, followed by
			// matching values in ExposedProps order. For example, prefix "SecQ" with keys "SecQ1"
			// and "SecQ2" gives ["", value1, value2].
			if (UserSecQuestionList.Count.Equals(0))
			{
				UserSecQuestionList.Add(string.Empty);
				foreach (var kvp in Properties.ExposedProps)
				{
					if (kvp.Key.StartsWith(UserSecQuestionPrefix))
					{
						UserSecQuestionList.Add(kvp.Value);
					}
				}
			}
		}

		/// <summary>
		/// Sends a reset link only to Active users. The URL-safe token made from the user id is
		/// appended directly to cntrlUri, so cntrlUri must end where the token belongs. The audit
		/// actor is the signed-in user if there is one, otherwise the requesting user. A current
		/// HTTP request is needed for the host address.
		/// </summary>
		public void Forgot(string email, string cntrlUri)
		{
			ArgumentValidationUtility.ThrowOnEmpty(email, "email");
			ArgumentValidationUtility.ThrowOnEmpty(cntrlUri, "cntrlUri");

			UserModel user = UserData.GetByEmail(email);

			ArgumentValidationUtility.ThrowOnNull(user, "Invalid email");

			if (user.Status != EltatraUserStatusType.Active)
				throw new ApplicationException("Invalid user state: " + user.Status);

			string token = EncryptionUtility.EncryptTokenForUrl(user.Id);
			string confirmUrl = cntrlUri + token;

			var args = new Dictionary<string, object>();
			args.Add("Name", user.FullName);
			args.Add("Link", confirmUrl);
			EmailUtility.SendArgs(user.Email, PasswordForgotTemplate, args);

			this.Audit(new AppEventModel(EventType.Audit, SessionUtility.CurrentUser != null ? SessionUtility.CurrentUser.Email : user.Email,
				"Reset Password Request. User: " + user.Email, HttpContext.Current.Request.UserHostAddress));
		}

		/// <summary>
		/// Ends the user's passwords and sets the status to Active in one transaction, so both
		/// apply or neither does. No email or audit is produced.
		/// </summary>
		public void ResetUserStatus(int id)
		{
			ArgumentValidationUtility.ThrowOnDefault(id, "id");

			UserModel user = UserData.GetById(id);
			ArgumentValidationUtility.ThrowOnNull(user, "Invalid user Id");

			using (ISession session = PasswordData.GetSession())
			using (ITransaction t = session.BeginTransaction())
			{
				PasswordData.EndAllPassword(session, id);
				user.Status = EltatraUserStatusType.Active;
				UserData.Update(user, session);
				t.Commit();
			}
		}

		/// <summary>
		/// With the default of 3, the third consecutive failure locks the account, because the
		/// check is count &gt;= max.
		/// </summary>
		public int MaxPasswordAttempts 
		{ 
			get { return _maxPasswordAttempts; }
			set { _maxPasswordAttempts = value; }
		}

		public int MaxSecurityQuestionAttempts
		{
			get { return _maxSecurityQuestionAttempts; }
			set { _maxSecurityQuestionAttempts = value; }
		}

		private int _maxPasswordAttempts = 3;
		private int _maxSecurityQuestionAttempts = 3;

		/// <summary>
		/// Locks/unlocks/ends user account. 
		/// </summary>
		/// <param name="userId"></param>
		/// <param name="status"></param>
		public void UpdateUserStatus(int userId, EltatraUserStatusType status)
		{
			// The looked-up user is passed straight to the overload below.
			UpdateUserStatus(UserData.GetSingle(x => x.Id == userId), status);
		}

		/// <summary>
		/// Locks/unlocks/ends user account. 
		/// </summary>
		/// <param name="user"></param>
		/// <param name="status"></param>
		public void UpdateUserStatus(UserModel user, EltatraUserStatusType status)
		{
			// The template and message follow the transition. Moving to Locked wins whatever the
			// current status is. Unlocking needs Locked to Active, and activation needs Inactive
			// to Active. Any other transition leaves both as empty strings.
			string argsTemplate = "";
			string auditMsg = "";
			if (status == EltatraUserStatusType.Locked)
			{
				argsTemplate = UserAccountLockedTemplate;
				auditMsg = "Locking user account. User: " + user.Email;
			}
			else if (user.Status == EltatraUserStatusType.Locked && status == EltatraUserStatusType.Active)
			{
				argsTemplate = UserAccountUnlockedTemplate;
				auditMsg = "Unlocking user account. User: " + user.Email;
				// Unlocking resets both failure counters, so the user gets the full number of
				// attempts again.
				user.FailedPasswordAttemptCount = 0;
				user.FailedSecurityQuestionAnswerCount = 0;
			}
			else if (status == EltatraUserStatusType.Inactive)
			{
				argsTemplate = UserAccountInactivatedTemplate;
				auditMsg = "Deactivating user account. User: " + user.Email;
			}
			else if (user.Status == EltatraUserStatusType.Inactive && status == EltatraUserStatusType.Active)
			{
				argsTemplate = UserAccountActivatedTemplate;
				auditMsg = "Activating user account. User: " + user.Email;
			}

			// The status is assigned only after the branches, because they compare the old
			// user.Status.
			user.Status = status;
			UserData.Update(user);

			var args = new Dictionary<string, object>();
			args.Add("Name", user.FullName);
			EmailUtility.SendArgs(user.Email, argsTemplate, args);

			this.Audit(new AppEventModel(EventType.Audit, SessionUtility.CurrentUser != null ? SessionUtility.CurrentUser.Email : user.Email,
				auditMsg, HttpContext.Current.Request.UserHostAddress));
		}

		/// <summary>
		/// The new user is always saved as Active. obj.Id is read after session.Save and used for
		/// contacts, roles and the confirmation token. The email is sent before Commit. If SendArgs
		/// throws, Commit is skipped and disposing the transaction rolls the insert back.
		/// </summary>
		public void CreateUser(UserModel obj, int? facilityId, string cntrlUri)
		{
			ArgumentValidationUtility.ThrowOnNull(obj, "obj");
			ArgumentValidationUtility.ThrowOnEmpty(cntrlUri, "confirmUrl");

			using (ISession session = UserData.GetSession())
			using (ITransaction t = session.BeginTransaction())
			{
				obj.Status = EltatraUserStatusType.Active;
				session.Save(obj);
				UserContactData.SaveUserContacts(session, obj.Id, obj.ContactPoints);
				RoleData.SaveRoles(session, obj.Id, facilityId, obj.Roles);

				string token = EncryptionUtility.EncryptTokenForUrl(obj.Id);
				string confirmUrl = cntrlUri + token;

				var args = new Dictionary<string, object>();
				args.Add("Name", obj.FullName);
				args.Add("Link", confirmUrl);
				EmailUtility.SendArgs(obj.Email, UserCreateTemplate, args);
				t.Commit();
			}
		}

		/// <summary>
		/// Deleted users are rejected like unknown emails. The password is checked before the
		/// status, so a wrong password on a non-active account still counts as a failure.
		/// LogFailedPasswordAttempt may throw AccountLockedException instead of the credentials
		/// error.
		/// </summary>
		public UserModel AuthUser(SimpleAuthModel auth)
		{
			ArgumentValidationUtility.ThrowOnNull(auth, "auth");
			ArgumentValidationUtility.ThrowOnEmpty(auth.EmailAddress, "auth.Email");
			ArgumentValidationUtility.ThrowOnEmpty(auth.Password, "auth.Password");

			UserModel user = UserData.GetByEmail(auth.EmailAddress);
			if (user == null || user.Status == EltatraUserStatusType.Deleted)
				throw new ApplicationException("Invalid email");

			string currentPassword = PasswordData.GetCurrent(user.Id);
			ArgumentValidationUtility.ThrowOnEmpty(currentPassword, "No valid password defined");

			// Authentication compares by string equality between this hash and the stored current
			// value.
			string receievedPassword = EncryptionUtility.OneWayHash(auth.Password);

			if (currentPassword != receievedPassword)
			{
				LogFailedPasswordAttempt(user);
				throw new ApplicationException("Invalid credentails");
			}

			if (user.Status != EltatraUserStatusType.Active)
				throw new ApplicationException("Invalid user state");

			// On success, roles, contacts, decrypted answers and facilities are loaded. The
			// failure counter is reset and the login time is saved.
			LoadUserExtendedProperties(user);
			user.LastLogin = DateTime.Now;
			user.FailedPasswordAttemptCount = 0;
			UserData.Update(user);

			return user;
		}

		/// <summary>
		/// Expects ContactSecAnswers to be loaded and decrypted. The first question that matches
		/// decides the result. A wrong answer counts a failure, which can lock and throw, and a
		/// right answer resets the counter. If no question matches, it returns false without
		/// counting a failure.
		/// </summary>
		public bool ValidateUserSecurityQuestionAnswer(UserModel user, string question, string answer)
		{
			foreach (var security in user.ContactSecAnswers)
			{
				if (StringUtility.NoiseTolerantCompare(security.Question, question))
				{
					if (!StringUtility.NoiseTolerantCompare(security.Answer, answer))
					{
						LogFailedSecurityQuestionAttempt(user);
						return false;
					}
					else
					{
						user.FailedSecurityQuestionAnswerCount = 0;
						UserData.Update(user);
						return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Each user gets the full load, including facilities.
		/// </summary>
		private void LoadUserExtendedProperties(List<UserModel> users)
		{
			foreach (UserModel user in users)
			{
				LoadUserExtendedProperties(user);
			}
		}

		private void LoadUserExtendedProperties(UserModel user)
		{
			// Facility id 0 adds no facility roles; facilities are loaded separately afterwards.
			LoadUserExtendedProperties(user, 0);

			user.Facilities = FacilityData.GetUserFacilities(user.Id);
		}

		/// <summary>
		/// Loads roles, contacts and decrypted security answers.  Facility roles are added only if currentFacilityId is greater than 0
		/// </summary>
		/// <param name="user"></param>
		/// <param name="currentFacilityId"></param>
		private void LoadUserExtendedProperties(UserModel user, int currentFacilityId)
		{
			// A null user is tolerated, so the GetUser overloads can return null for an unknown id
			// or email.
			if (user != null)
			{
				user.Roles = RoleData.GetByUserId(user.Id);
				user.AllRoles = RoleData.GetAllByUserId(user.Id);
				// Facility roles are appended to Roles only; AllRoles is left as loaded.
				if (currentFacilityId > 0)
					user.Roles.AddRange(RoleData.GetFacilityRoles(user.Id, currentFacilityId));

				user.ContactPoints = UserContactData.GetByUserId(user.Id);
				// Only answers with no EndDate are loaded, so answers ended by
				// ResetSecurityQuestions drop out.
				user.ContactSecAnswers = UserAnswerData.Get(x => x.UserId == user.Id && x.EndDate == null).ToList();
				//decrypt answers
				foreach (var security in user.ContactSecAnswers)
				{
					// Decryption is done in place. Code that saves these objects again must
					// encrypt them first, as ResetSecurityQuestions and UpdateUserProfile do.
					security.Answer = EncryptionUtility.TripleDESDecrypt(security.Answer);
					security.Question = EncryptionUtility.TripleDESDecrypt(security.Question);
				}
			}
		}

		public int UserSecQuestionListSize
		{
			get; set;
		}
		public string UserSecQuestionPrefix
		{
			get; set;
		}
		/// <summary>
		/// Shared by all instances and filled once by Init; entry 0 is an empty string.
		/// </summary>
		public static readonly List<string> UserSecQuestionList = new List<string>();

		/// <summary>
		/// Audits first and then increments. For example, with a max of 3 a count of 2 becomes 3
		/// and locks the account. UpdateUserStatus saves the incremented count together with the
		/// Locked status, so only the non-locking path calls Update.
		/// </summary>
		public void LogFailedPasswordAttempt(UserModel user)
		{
			Audit(new AppEventModel(EventType.Audit, user.Email, "Failed password attempt", HttpContext.Current.Request.UserHostAddress));
			user.FailedPasswordAttemptCount++;
			if (user.FailedPasswordAttemptCount >= MaxPasswordAttempts)
			{
				UpdateUserStatus(user, EltatraUserStatusType.Locked);
				//force user to re-authenticate
				FormsAuthentication.SignOut();
				HttpContext.Current.Session.Clear();
				throw new AccountLockedException();
			}
			else
			{
				UserData.Update(user);
			}
		}

		/// <summary>
		/// Same flow as LogFailedPasswordAttempt, using the challenge-question counter and its
		/// maximum.
		/// </summary>
		public void LogFailedSecurityQuestionAttempt(UserModel user)
		{
			Audit(new AppEventModel(EventType.Audit, user.Email, "Failed challenge question attempt", HttpContext.Current.Request.UserHostAddress));
			user.FailedSecurityQuestionAnswerCount++;
			if (user.FailedSecurityQuestionAnswerCount >= MaxSecurityQuestionAttempts)
			{
				UpdateUserStatus(user, EltatraUserStatusType.Locked);
				FormsAuthentication.SignOut();
				HttpContext.Current.Session.Clear();
				throw new AccountLockedException();
			}
			else
			{
				UserData.Update(user);
			}
		}

		/// <summary>
		/// Only Active users can change their password.
		/// </summary>
		public UserModel ChangePassword(int id, string password)
		{
			ArgumentValidationUtility.ThrowOnDefault(id, "id");
			ArgumentValidationUtility.ThrowOnEmpty(password, "password");

			UserModel user = UserData.GetById(id);
			ArgumentValidationUtility.ThrowOnNull(user, "Invalid user Id");

			if (user.Status != EltatraUserStatusType.Active)
				throw new ApplicationException("Invalid user state.");

			using (ISession session = PasswordData.GetSession())
			using (ITransaction t = session.BeginTransaction())
			{
				// Every stored password row for the user is compared, not only the current one, so
				// any earlier password is refused with EltatraPasswordException.
				List<SimplePasswordModel> passwords = PasswordData.Get(x => x.UserId == id).ToList();
				if (passwords.Exists(x => x.Password == EncryptionUtility.OneWayHash(password)))
				{
					throw new EltatraPasswordException();
				}

				PasswordData.EndAllPassword(session, id);
				SimplePasswordModel pwd = new SimplePasswordModel();
				pwd.UserId = user.Id;
				pwd.Password = EncryptionUtility.OneWayHash(password);
				pwd.On = null;
				session.Save(pwd);

				user.Status = EltatraUserStatusType.Active;
				UserData.Update(user, session);

				var args = new Dictionary<string, object>();
				args.Add("Name", user.FullName);
				// The commit comes before the email, so a failed send is only logged and the new
				// password stays.
				t.Commit();

				try
				{
					EmailUtility.SendArgs(user.Email, PasswordResetTemplate, args);
				}
				catch (Exception ex)
				{
					Log.Error("Change password success email failed to send. ", ex);
				}
				return user;
			}
		}

		/// <summary>
		/// No transaction is used here; Flush pushes the pending changes before the session is
		/// disposed.
		/// </summary>
		public void RetirePassword(UserModel user)
		{
			using (ISession session = PasswordData.GetSession())
			{
				PasswordData.EndAllPassword(session, user.Id);
				session.Flush();
			}
		}

		/// <summary>
		/// Answers are loaded first if the user has none in memory.
		/// </summary>
		public void ResetSecurityQuestions(UserModel user)
		{
			if (user.ContactSecAnswers == null || user.ContactSecAnswers.Count <= 0)
				LoadUserExtendedProperties(user, 0);

			foreach (var security in user.ContactSecAnswers)
			{
				// Each answer is ended and re-encrypted, because loaded answers hold plaintext.
				// Afterwards the user object holds encrypted text.
				security.EndDate = DateTime.Now;
				security.Question = EncryptionUtility.TripleDESEncrypt(security.Question);
				security.Answer = EncryptionUtility.TripleDESEncrypt(security.Answer);
				UserAnswerData.SaveOrUpdate(security);
			}

			var args = new Dictionary<string, object>();
			args.Add("Name", user.FullName);
			EmailUtility.SendArgs(user.Email, SecurityQuestionsResetTemplate, args);
			// The audit actor is SessionUtility.CurrentUser.
			this.Audit(new AppEventModel(EventType.Audit, SessionUtility.CurrentUser.Email,
				"Reset Security Questions For User: " + user.Email, HttpContext.Current.Request.UserHostAddress));
		}

		/// <summary>
		/// Template names passed to EmailUtility.SendArgs for each kind of email.
		/// </summary>
		public string UserCreateTemplate { get; set; }

		public string PasswordResetTemplate { get; set; }

		public string PasswordForgotTemplate { get; set; }

		public string SecurityQuestionsResetTemplate { get; set; }

		public string UserAccountLockedTemplate { get; set; }

		public string UserAccountUnlockedTemplate { get; set; }

		public string UserAccountInactivatedTemplate { get; set; }

		public string UserAccountActivatedTemplate { get; set; }

		/// <summary>
		/// Returns null without saving when the user is not in the FacilityAdmin role, facilityId
		/// &gt; 0, and RoleData.IsLastFacilityAdmin is true for this user and facility; callers
		/// must handle null.
		/// </summary>
		public UserModel UpdateFacilityUser(UserModel user, int facilityId)
		{
			ArgumentValidationUtility.ThrowOnNull(user, "user");

			using (ISession session = this.UserData.GetSession())
			{
				//verify validity
				if ((!user.Roles.Contains(AppUserRoleType.FacilityAdmin)) && facilityId > 0)
				{
					if (RoleData.IsLastFacilityAdmin(session, user.Id, facilityId))
					{
						return null;
					}
				}

				//push User Contacts
				int index = 0;
				// Contacts with empty values are dropped and the rest renumbered from 1. For
				// example, three contacts with an empty middle one become two with Index 1 and 2.
				user.ContactPoints = user.ContactPoints.Where(x => (!string.IsNullOrEmpty(x.Value))).ToList();
				foreach (UserContactModel contact in user.ContactPoints)
				{
					contact.UserId = user.Id;
					contact.Index = ++index;
				}

				using (ITransaction t = session.BeginTransaction())
				{
					session.Update(user);
					this.UserContactData.SaveUserContacts(session, user.Id, user.ContactPoints);

					// Roles are saved only for a positive facility id or an Agency user.
					if (facilityId > 0 || user.Type == EltatraUserTypeType.Agency)
					{
						RoleData.SaveRoles(session, user.Id, facilityId, user.Roles);
					}

					t.Commit();
				}
			}

			foreach (var security in user.ContactSecAnswers)
			{
				security.Answer = EncryptionUtility.TripleDESDecrypt(security.Answer);
				security.Question = EncryptionUtility.TripleDESDecrypt(security.Question);
			}

			return user;
		}

		/// <summary>
		/// Copies only the name, org, title, contacts and security answers from profile onto user.
		/// </summary>
		public UserModel UpdateUserProfile(UserModel user, UserModel profile)
		{
			ArgumentValidationUtility.ThrowOnNull(user, "user");
			ArgumentValidationUtility.ThrowOnNull(profile, "profile");

			user.FullName = profile.FullName;
			user.Org = profile.Org;
			user.Title = profile.Title;

			int index = 0;
			user.ContactPoints = profile.ContactPoints.Where(x => (!string.IsNullOrEmpty(x.Value))).ToList();
			foreach (UserContactModel contact in user.ContactPoints)
			{
				contact.UserId = user.Id;
				contact.Index = ++index;
			}

			index = 0;
			user.ContactSecAnswers = profile.ContactSecAnswers;
			// Answers are numbered from 1 and encrypted up to the first empty Answer; entries from
			// there on are left as they came.
			foreach (var security in user.ContactSecAnswers)
			{
				if (security.Answer == "")
					break;
				security.UserId = user.Id;
				security.Index = ++index;
				security.Question = EncryptionUtility.TripleDESEncrypt(security.Question);
				security.Answer = EncryptionUtility.TripleDESEncrypt(security.Answer);
			}

			using (ISession session = this.UserData.GetSession())
			using (ITransaction t = session.BeginTransaction())
			{
				Log.Info("Saving user.");
				session.Update(user);
				this.UserContactData.SaveUserContacts(session, user.Id, user.ContactPoints);

				// Answers are saved only when the user has no current ones, so once set they can't
				// be changed here until ResetSecurityQuestions ends them.
				if (UserAnswerData.Count<UserAnswerModel>(x => x.UserId == user.Id && x.EndDate == null) == 0)
				{
					this.UserAnswerData.SaveUserAnswers(session, user.Id, user.ContactSecAnswers);
					this.Audit(new AppEventModel(EventType.Audit, SessionUtility.CurrentUser.Email,
						"User Profile Challenge Questions Answers Set", HttpContext.Current.Request.UserHostAddress));
				}

				t.Commit();
			}

			// Decrypts the same entries back, so the returned user holds plaintext.
			foreach (var security in user.ContactSecAnswers)
			{
				if (security.Answer == "")
					break;
				security.Answer = EncryptionUtility.TripleDESDecrypt(security.Answer);
				security.Question = EncryptionUtility.TripleDESDecrypt(security.Question);
			}

			return user;
		}

		/// <summary>
		/// Saves the user, contacts, roles and answers in one transaction; the answers are passed
		/// as given.
		/// </summary>
		public void UpdateUser(UserModel obj, int? facilityId)
		{
			ArgumentValidationUtility.ThrowOnNull(obj, "obj");

			using (ISession session = this.UserData.GetSession())
			using (ITransaction t = session.BeginTransaction())
			{
				session.Update(obj);
				this.UserContactData.SaveUserContacts(session, obj.Id, obj.ContactPoints);
				this.RoleData.SaveRoles(session, obj.Id, facilityId, obj.Roles);
				this.UserAnswerData.SaveUserAnswers(session, obj.Id, obj.ContactSecAnswers);

				t.Commit();
			}
		}

		/// <summary>
		/// Facility id 0 means no facility roles.
		/// </summary>
		public UserModel GetUser(int id)
		{
			return GetUser(id, 0);
		}

		public UserModel GetUser(int id, int currentFacilityId)
		{
			// An id of 0 is rejected.
			ArgumentValidationUtility.ThrowOnDefault(id, "Id");

			UserModel user = UserData.GetById(id);
			LoadUserExtendedProperties(user, currentFacilityId);

			return user;
		}

		public UserModel GetUser(string username, int currentFacilityId)
		{
			// The username is matched against Email.
			ArgumentValidationUtility.ThrowOnNull(username, "Username");
			UserModel user = UserData.GetSingle(x => x.Email == username);
			LoadUserExtendedProperties(user, currentFacilityId);

			return user;
		}

		/// <summary>
		/// Deleted users are excluded, and each result gets roles, contacts, answers and
		/// facilities.
		/// </summary>
		public List<UserModel> GetAgencyUsers()
		{
			var users = UserData.Get<UserModel>(u => u.Type == EltatraUserTypeType.Agency && u.Status != EltatraUserStatusType.Deleted).ToList();
			LoadUserExtendedProperties(users);

			return users;
		}

		public List<UserModel> GetFacilityUsers()
		{
			var users = UserData.Get<UserModel>(u => u.Type == EltatraUserTypeType.Facility && u.Status != EltatraUserStatusType.Deleted).ToList();
			LoadUserExtendedProperties(users);

			return users;
		}

		/// <summary>
		/// Returns all users, including Deleted ones, without extended properties.
		/// </summary>
		public List<UserModel> GetUsers()
		{
			return UserData.GetAll().ToList();
		}

		/// <summary>
		/// Marks the given user as deleted and removes the user's roles.
		/// </summary>
		/// <param name="userId"></param>
		public void DeleteUser(int userId)
		{
			// A soft delete: the status becomes Deleted and the user's roles for every facility
			// are removed.
			using (var session = UserData.GetSession())
			using (var t = session.BeginTransaction())
			{
				var user = this.GetUser(userId);
				user.Status = EltatraUserStatusType.Deleted;
				UserData.Update(user);

				var roles = RoleData.Get<UserRoleModel>(x => x.UserId == userId).ToList();
				foreach (var r in roles)
				{
					RoleData.Delete(r, session);
				}

				t.Commit();
			}
		}

		/// <summary>
		/// Removes the user's roles for one facility in its own transaction.
		/// </summary>
		public void DeleteUserRoles(int userId, int facilityId)
		{
			using (var session = RoleData.GetSession())
			using (var t = session.BeginTransaction())
			{
				RoleData.DeleteUserRoles(session, userId, facilityId);
				t.Commit();
			}
		}

		#endregion Mutators
	}
}
