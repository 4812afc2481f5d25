using System;
using System.Collections.Generic;
using System.Web.Mvc;
using System.Web.Security;
using Eltatra.Models;
using System.Web;
using Eltatra.Models.ErrorHandling;
using Eltatra.Utility;
using Eltatra.ViewModels;

namespace Eltatra.Controllers
{
	/// <summary>
	/// Domain logic for authenticating user accounts.
	/// </summary>
	public class AccountController : BaseController
	{
		public string PasswordresetConfirmationMessage { get; set; }
		public string EnterNewPasswordMessage { get; set; }
		public string InvalidCredentialMessage { get; set; }
		public string InvalidUserProfileMessage { get; set; }

		public override void Init()
		{
			base.Init();

			// Init fails fast if a required message is not configured.
			ArgumentValidationUtility.ThrowOnEmpty(this.PasswordresetConfirmationMessage, "PasswordresetConfirmationMessage");
			ArgumentValidationUtility.ThrowOnEmpty(this.InvalidCredentialMessage, "InvalidCredentialMessage");
		}

		#region Form Methods
		/// <summary>
		/// Display login form
		/// </summary>
		/// <returns></returns>
		/// <example>GET /Account/Login</example>
		public ActionResult Login()
		{
			return View(new SimpleAuthModel());
		}

		public ActionResult Forgot(string EmailAddress = "")
		{
			return View();
		}

		public ActionResult Reset()
		{
			return View();
		}

		#endregion

		#region Action Methods
		/// <summary>
		/// Complete the password reset flow and initiate the "set password" sequence
		/// </summary>
		/// <param name="model"></param>
		/// <param name="id"></param>
		/// <returns></returns>
		[HttpPost]
		public ActionResult Reset(ResetPasswordModel model, string id)
		{
			ActionResult result = null;

			// Without a token or a valid model, the form is shown again.
			if (this.ModelState.IsValid && !String.IsNullOrEmpty(id))
			{
				try
				{
					//Ensure matching passwords, set to database
					int userId = EncryptionUtility.DecryptTokenFromUrl(id);
					UserModel ret = this.UserService.ChangePassword(userId, model.Password1);

					AppEventModel ae = new AppEventModel(EventType.Audit, ret.Email, "Password Reset",
						Request.UserHostAddress);

					this.UserService.Audit(ae);

					this.TempData["GlobalMessage"] = new SimpleMessage(this.EnterNewPasswordMessage, false);
					result = RedirectToAction("Login", "Account");
				}
				catch (EltatraPasswordException ex)
				{
					// Only password-rule failures are caught here. Any other exception, such as a
					// bad token, propagates.
					this.TempData["GlobalMessage"] = new SimpleMessage(ex.Message, true);
					return View();
				}
			}
			else
			{
				result = View();
			}

			return result;
		}

		/// <summary>
		/// Verify the user identity  in terms of receiving the password reset link themselves.
		/// </summary>
		/// <param name="id"></param>
		/// <returns></returns>
		/// <example>GET /Account/Verify</example>
		[HttpGet]
		public ActionResult Verify(string id)
		{
			ActionResult result = null;

			if (!String.IsNullOrEmpty(id))
			{
				try
				{
					//Decrypt token
					int userId = EncryptionUtility.DecryptTokenFromUrl(id);
					this.UserService.ResetUserStatus(userId);

					// The token is passed on unchanged so Reset can decrypt the same user id.
					result = RedirectToAction("Reset", "Account", new { id = id });
				}
				catch (Exception)
				{
					// Any failure, whether decrypting or resetting status, is reported as an
					// invalid token.
					this.TempData["GlobalMessage"] = new SimpleMessage(Properties.Get("invalid.reset.password.token"), true);
					return RedirectToAction("Login");
				}
			}
			else
			{
				// An empty token throws instead of redirecting to login.
				throw new ApplicationException("Invalid token");
			}

			return result;
		}

		/// <summary>
		/// Trigger the system to send the reset email
		/// </summary>
		/// <param name="email"></param>
		/// <returns></returns>
		[HttpPost]
		public ActionResult Forgot(SimpleEmailModel email)
		{
			ActionResult result;

			if (this.ModelState.IsValid)
			{
				// The audit runs before the lookup, so requests for unknown addresses are recorded
				// too.
				this.UserService.Audit(new AppEventModel(EventType.Auth, email.EmailAddress, "Forgot Password Process Initiated",
					this.Request.UserHostAddress));

				try
				{
					UserModel user = this.UserService.GetUser(email.EmailAddress, 0);

					// A missing user falls into the catch below, which shows the same generic
					// message as any other failure.
					if (user == null || user.Id <= 0)
						throw new ArgumentNullException("Invalid user");

					// is there a security check mechanism in place?
					if (user.ContactSecAnswers != null && user.ContactSecAnswers.Count > 0)
						result = RedirectToAction("VerifySecurity", new { id = this.UserService.GetUser(email.EmailAddress, 0).Id });
					else
						result = CompletePasswordReset(user);
				}
				catch (Exception ex)
				{
					BaseController.Log.Error("Forgot credentials:", ex);
					BaseController.Log.ErrorFormat("Email: {0}", email);

					// consider security exposure of too much information in normal accounts where the email or password reset is 
					// not successful. therefore, just use generic messaging
					this.TempData["GlobalMessage"] = new SimpleMessage(this.InvalidUserProfileMessage, true);
					result = RedirectToAction("Forgot", new { EmailAddress = email.EmailAddress });
				}
			}
			else
				result = RedirectToAction("Forgot", new { EmailAddress = email.EmailAddress });

			return result;
		}


		[HttpGet]
		public ActionResult VerifySecurity(int id)
		{
			var user = this.UserService.GetUser(id);

			if (user.Status == EltatraUserStatusType.Locked)
				throw new AccountLockedException();

			// The user needs at least one answer. Forgot redirects here only in that case. Next
			// excludes its upper bound, so the index stays in range.
			var answers = user.ContactSecAnswers;
            
			return View(new VerifySecurityViewModel
				{
					Question = answers[(new Random()).Next(0, answers.Count)].Question,
					UserId = user.Id
				} );
		}


		[HttpPost]
		public ActionResult VerifySecurity(VerifySecurityViewModel model)
		{
			try
			{
				var user = this.UserService.GetUser(model.UserId);

				if (this.UserService.ValidateUserSecurityQuestionAnswer(user, model.Question, model.Answer))
				{
					return CompletePasswordReset(user);
				}
				else
				{
					this.TempData["GlobalMessage"] = new SimpleMessage("Invalid challenge question answer. Please try again.", true);
				}
			}
			catch (AccountLockedException e)
			{
				// A locked account propagates instead of becoming a retry message.
				throw e;
			}
			catch (Exception e)
			{
				this.TempData["GlobalMessage"] = new SimpleMessage(e.Message, true);
			}

			// Every failed attempt returns to the GET, which may pick a different question.
			return RedirectToAction("VerifySecurity", new { id = model.UserId });
		}

		#endregion

		#region Controller to Domain Wrapper Methods

		/// <summary>
		/// Attempt to evaluate the provided credentials
		/// </summary>
		/// <param name="auth"></param>
		/// <returns></returns>
		[HttpPost]
		public ActionResult Login(SimpleAuthModel auth, string returnUrl)
		{
			ActionResult result = View(); //default to settings form values;

			if (this.ModelState.IsValid)
			{
				//Audit login attempt
				this.UserService.Audit(new AppEventModel(EventType.Auth, auth.EmailAddress, "Login Attempt",
					this.Request.UserHostAddress));

				try
				{
					UserModel user = this.UserService.AuthUser(auth);
					// A null user is raised here so the generic handler below shows the
					// invalid-credentials message and audits the failure.
					ArgumentValidationUtility.ThrowOnNull(user, this.InvalidCredentialMessage);

					//Create authentication ticket and store in cookie
					FormsAuthenticationTicket ticket =
							new FormsAuthenticationTicket(1, //version
															user.FullName, //user friendly name
															DateTime.Now, //issue date
															DateTime.Now.AddDays(1), //expire after n days
															false, //persist cookie on browser shutdown?
															user.Id.ToString()); //arbitrary data, here the userId

					// The ticket above is non-persistent, expires one day after issue and carries
					// the user id as its user data.
					string encTicket = FormsAuthentication.Encrypt(ticket);
					// The cookie must use FormsCookieName so forms authentication finds it. Secure
					// follows RequireSSL, so the cookie is sent over plain HTTP only when SSL is
					// not required.
					this.Response.Cookies.Add(new HttpCookie(FormsAuthentication.FormsCookieName, encTicket) { HttpOnly = true, Secure = FormsAuthentication.RequireSSL });

					//Store user membership records in session
					this.HttpContext.Session.Add(UserModel.SESSION_USER_KEY, new UserView { User = user });

					// Agency and Facility users always land on their own start page. returnUrl is
					// honoured only for other user types, and only when it is local, so a login
					// never redirects off-site.
					if (user.Type == EltatraUserTypeType.Agency)
					{
						result = RedirectToAction("Home", "Agency");
					}
					else if (user.Type == EltatraUserTypeType.Facility)
					{
						result = RedirectToAction("List", "Facility");
					}
					else if (this.Url.IsLocalUrl(returnUrl))
					{
						result = Redirect(returnUrl);
					}
					else
					{
						result = RedirectToAction("Home", "Public");
					}
				}
				catch (AccountLockedException e)
				{
					// A locked account is rethrown so it escapes the generic handler, which would
					// otherwise report it as bad credentials.
					throw e;
				}
				catch (Exception ex)
				{
					BaseController.Log.Error("Auth", ex);
					this.TempData["GlobalMessage"] = new SimpleMessage(this.InvalidCredentialMessage, true);
					AppEventModel ae = new AppEventModel(EventType.Audit, auth.EmailAddress, this.InvalidCredentialMessage,
						this.Request.UserHostAddress);
					this.UserService.Audit(ae);
				}
			}

			return result;
		}

		/// <summary>
		/// Close the authentication session for the user
		/// </summary>
		/// <returns></returns>
		public ActionResult Logout()
		{
			FormsAuthentication.SignOut();
			// Clearing the session drops the UserView stored at login.
			this.Session.Clear();

			return RedirectToAction("Home", "Public");
		}

		#endregion

		#region Action Methods
		/// <summary>
		/// Change Password Form
		/// </summary>
		/// <returns></returns>
		[Authorize]
		public ActionResult ChangePassword()
		{
			return View();
		}
		#endregion
		#region Private Methods

		/// <summary>
		/// Helper method to initiate the reset of the user credentials
		/// </summary>
		/// <param name="user"></param>
		/// <returns></returns>
		private ActionResult CompletePasswordReset(UserModel user)
		{
			// The link base points at Verify, which then leads on to Reset.
			this.UserService.Forgot(user.Email, string.Format("{0}/Account/Verify/", BaseUri));
			this.TempData["GlobalMessage"] = new SimpleMessage(this.PasswordresetConfirmationMessage, false);

			return RedirectToAction("Home", "Public");
		}

		#endregion
	}
}
