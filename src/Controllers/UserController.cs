/*
 * An ASP.NET MVC controller for user accounts: users edit their own profile, agency administrators
 * create users and change account status, and facility or agency administrators edit users and
 * their facility roles. Most actions either render a view or redirect after putting a
 * SimpleMessage in TempData["GlobalMessage"], and many also store the user type's enum name in
 * TempData["FilterBy"]. Posted contact points and security answers are checked by hand, and any
 * problem becomes a ModelState error keyed to the form field's name. The four confirmation and
 * error messages must be assigned to their properties before Init runs, because Init rejects empty
 * ones.
 */
namespace Eltatra.Controllers
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text.RegularExpressions;
    using System.Web.Mvc;

    using Eltatra.Models;
    using Eltatra.Service;
    using Eltatra.Utility;
    using Eltatra.Validation.Attribute;
    using Eltatra.ViewModels;
    
    /// <summary>
    /// User controller class
    /// </summary>
    [HandleError]
    public class UserController : BaseController
    {
        #region properties
        /// <summary>
        /// Message texts shown after user creation and profile updates; they come in through the
        /// public properties below rather than being fixed here.
        /// </summary>
        private string userCreateConfirmationMessage;
        private string profileUpdatedConfirmationMessage;
        private string yourProfileUpdatedConfirmationMessage;
        /// <summary>
        /// Shown when UpdateFacilityUser returns null in the ManageUser post.
        /// </summary>
        private string lastFacilityAdministratorErrorMessage;
        /// <summary>
        /// Minimum length of a non-blank security answer; it starts at 5 and the setter can only
        /// raise it.
        /// </summary>
        private int _securityQuestionAnswerMinLength = 5;

        public string UserCreateConfirmationMessage
        {
            get { return this.userCreateConfirmationMessage; }
            set { this.userCreateConfirmationMessage = value; }
        }

        public string ProfileUpdatedConfirmationMessage
        {
            get { return this.profileUpdatedConfirmationMessage; }
            set { this.profileUpdatedConfirmationMessage = value; }
        }

        public string YourProfileUpdatedConfirmationMessage
        {
            get { return this.yourProfileUpdatedConfirmationMessage; }
            set { this.yourProfileUpdatedConfirmationMessage = value; }
        }

        public string LastFacilityAdministratorErrorMessage
        {
            get { return this.lastFacilityAdministratorErrorMessage; }
            set { this.lastFacilityAdministratorErrorMessage = value; }
        }

        /// <summary>
        /// The setter ignores any value of 5 or less, so setting 3 leaves the minimum at 5 while
        /// setting 8 makes it 8.
        /// </summary>
        public int SecurityQuestionAnswerMinLength
        {
            get { return _securityQuestionAnswerMinLength; }
            set { if (value > 5) _securityQuestionAnswerMinLength = value; }
        }
        #endregion


        /// <summary>
        /// This method is to initialize controller and validate not null concerning dependency injections.
        /// </summary>
        public override void Init()
        {
            // Base initialization runs first, then each of the four message properties is checked,
            // so they must already be set when Init is called.
            base.Init();

            ArgumentValidationUtility.ThrowOnEmpty(UserCreateConfirmationMessage, "UserCreateConfirmationMessage");
            ArgumentValidationUtility.ThrowOnEmpty(ProfileUpdatedConfirmationMessage, "ProfileUpdatedConfirmationMessage");
            ArgumentValidationUtility.ThrowOnEmpty(YourProfileUpdatedConfirmationMessage, "YourProfileUpdatedConfirmationMessage");
            ArgumentValidationUtility.ThrowOnEmpty(LastFacilityAdministratorErrorMessage, "LastFacilityAdministratorErrorMessage");
        }

        /// <summary>
        /// Loads the profile lookups.
        /// </summary>
        /// <param name="profileUser">The profile user.</param>
        private void LoadProfileLookups(UserModel profileUser)
        {
            // Publishes the security question list for the profile view's drop-downs.
            ViewData[Lists.EltatraSecQuestions] = UserService.UserSecQuestionList;

            // One counter numbers both the padded answers and the padded contact row, so the
            // contact's Index carries on from the last answer's.
            int i = 1;

            // ensures dynamic array creation for view!
            while (profileUser.ContactSecAnswers.Count < UserService.UserSecQuestionListSize)
            {
                // Adds blank answers until the count reaches UserSecQuestionListSize. For example,
                // with a size of 3 and one stored answer, two blanks with Index 1 and 2 are added,
                // and a blank contact row would then get Index 3.
                UserAnswerModel uam = new UserAnswerModel();
                uam.Answer = string.Empty;
                uam.Question = string.Empty;
                uam.Index = i++;
                profileUser.ContactSecAnswers.Add(uam);
            }

            // A user with no contact points gets one empty row of type Other, so the view always
            // has at least one row to bind to.
            if (profileUser.ContactPoints.Count < 1)
            {
                UserContactModel ucm = new UserContactModel();
                ucm.Index = i++;
                ucm.Type = ContactMethodType.Other;
                ucm.Value = String.Empty;
                ucm.UserId = profileUser.Id;
                profileUser.ContactPoints.Add(ucm);
            }
        }

        /// <summary>
        /// Users list page.
        /// </summary>
        /// <returns>User list view</returns>
        [Authorize]
        public ActionResult List()
        {
            // The page itself takes no data; its lists come from GetAgencyUsers and
            // GetFacilityUsers.
            return View();
        }

        /// <summary>
        /// Get agency users
        /// </summary>
        /// <returns></returns>
        [Authorize]
        public ActionResult GetAgencyUsers()
        {
            // Wraps the service's agency users in a ListView and returns them as JSON. GET is
            // allowed explicitly because MVC refuses JSON on GET requests by default.
            ListView<UserModel> view = new ListView<UserModel>
            {
                List = UserService.GetAgencyUsers()
            };

            return Json(view, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Gets the facility users.
        /// </summary>
        /// <returns></returns>
        [Authorize]
        public ActionResult GetFacilityUsers()
        {
            ListView<UserModel> view = new ListView<UserModel>
            {
                List = UserService.GetFacilityUsers()
            };

            return Json(view, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// On the GET, the page that linked here is kept in both TempData and the session, so the
        /// post can send the user back to it.
        /// </summary>
        [Authorize]
        public ActionResult Profile()
        {
            // persisted referer if exists...
            if (Request.UrlReferrer != null)
            {
                TempData["ReturnUrl"] = Request.UrlReferrer.AbsoluteUri;
                SessionUtility.SetSessionVar("ReturnUrl", Request.UrlReferrer.AbsoluteUri);
            }

            // Pads the signed-in user's security answers and contact points before the view
            // renders them.
            LoadProfileLookups(AppUser.User);

            return View(AppUser.User);
        }

        /// <summary>
        /// Profiles the specified profile user.
        /// </summary>
        /// <param name="profileUser">The profile user.</param>
        /// <returns>Profile view model</returns>
        [HttpPost]
        [Authorize]
        public ActionResult Profile(UserModel profileUser, string returnUrl)
        {
            ActionResult act = null;
            // Loads the stored user by the signed-in user's email, so the posted profileUser
            // parameter is not what gets saved. The posted form is applied onto this record
            // instead.
            UserModel user = UserService.GetUser(AppUser.User.Email, 0);

            // update user...
            TryUpdateModel(user, null, null, new[] { "Id" });
            
            // Phone/Fax
            for (int i = 0; i < user.ContactPoints.Count; i++)
            {
                // Only Fax, Phone and Mobile values are checked against the phone pattern, and
                // only Email values against the email pattern; other types and blank values pass.
                // Error keys use the form's ContactPoints[i].Value names so each message appears
                // beside its field.
                UserContactModel model = user.ContactPoints[i];
                switch (model.Type)
                {
                    case ContactMethodType.Fax:
                    case ContactMethodType.Phone:
                    case ContactMethodType.Mobile:
                        if (!string.IsNullOrWhiteSpace(model.Value) && !_phoneNumberRegex.IsMatch(model.Value))
                        {
                            ModelState.AddModelError(
                                "ContactPoints[" + i + "].Value",
                                "Contact Phone/Fax/Mobile format must be (###) ###-####");
                        }
                        break;
                    case ContactMethodType.Email:
                        if (!string.IsNullOrWhiteSpace(model.Value) && !_emailRegex.IsMatch(model.Value))
                        {
                            ModelState.AddModelError(
                                "ContactPoints[" + i + "].Value",
                                "Contact Email format must be [user]@[domain]");
                        }
                        break;
                }
            }

            // Answers are copied into a list once, so the duplicate check below compares by index
            // against a fixed list.
            var answers = user.ContactSecAnswers.Select(x => x.Answer).ToList();
            for (int i = 0; i < user.ContactSecAnswers.Count; i++)
            {
                // The length check applies only to non-blank answers shorter than
                // SecurityQuestionAnswerMinLength. With the default of 5, "cat" fails and "tiger"
                // passes.
                if (!string.IsNullOrWhiteSpace(user.ContactSecAnswers[i].Answer) && user.ContactSecAnswers[i].Answer.Length < SecurityQuestionAnswerMinLength)
                {
                    ModelState.AddModelError(
                        "ContactSecAnswers[" + i + "].Answer",
                        "Electronic Signature Challenge Question Answers must be " + SecurityQuestionAnswerMinLength + " characters or more.");
                    user.InvalidateSecurityQuestions();
                }
                // An answer counts as a duplicate when the exact, case-sensitive string appears
                // more than once, and every copy gets its own error. With answers "blue", "blue"
                // and "green", indexes 0 and 1 are both flagged, while "Blue" and "blue" would not
                // be. Blank answers are never counted as duplicates.
                if (!string.IsNullOrWhiteSpace(answers[i]) && answers.Count(x => x == answers[i]) > 1)
                {
                    ModelState.AddModelError(
                        "ContactSecAnswers[" + i + "].Answer",
                        "Electronic Signature Challenge Question Answers must be unique in your profile.");
                    user.InvalidateSecurityQuestions();
                }
            }

            if (ModelState.IsValid)
            {
                // Passes a freshly loaded copy of the stored user alongside the edited one.
                UserService.UpdateUserProfile(UserService.GetUser(AppUser.User.Id), user);

                // update usercontext...
                HttpContext.Session[UserModel.SESSION_USER_KEY] = ReloadUserContext(AppUser.User.Id);

                TempData["GlobalMessage"] = new SimpleMessage(this.ProfileUpdatedConfirmationMessage, false);

                // Only a return URL that IsLocalReturnUrl accepts is followed; a missing or
                // rejected one falls back to Public/Home.
                if (String.IsNullOrEmpty(returnUrl) || !IsLocalReturnUrl(returnUrl))
                {
                    act = RedirectToAction("Home", "Public");
                }
                else
                {
                    act = new RedirectResult(returnUrl, false);
                }

                // Clears the return URL stored by the GET, so a stale referrer is not reused
                // later.
                SessionUtility.SetSessionVar<string>("ReturnUrl", null);
            }
            else
            {
                // persisted referer if exists...
                if (!string.IsNullOrEmpty(returnUrl))
                {
                    // Keeps the return URL for the redisplayed form so the next post can still
                    // carry it.
                    TempData["ReturnUrl"] = returnUrl;
                }

                // load combos...
                LoadProfileLookups(user);

                act = View(user);
            }

            return act;
        }

        /// <summary>
        /// This method is used to show the Create User view.
        /// </summary>
        /// <param name="type">EltatraUserType(State or Faclity)</param>
        /// <returns>Create or Edit User view</returns>
        [AppRoleValidation(AppUserRoleType.AgencyAdmin)]
        [Authorize]
        public ActionResult Create(string type)
        {
            UserModel user = new UserModel();
            // Parses the type name case-insensitively; a null or unknown name makes Enum.Parse
            // throw. New users start as Active.
            user.Type = (EltatraUserTypeType)Enum.Parse(typeof(EltatraUserTypeType), type, true);
            user.Status = EltatraUserStatusType.Active;
            return SetLookups(user);
        }

        /// <summary>
        /// This method is used to insert User Profile.
        /// </summary>
        /// <param name="user">User</param>
        /// <param name="facilityId">Facility Id</param>
        /// <returns>Redirect to Home if succesful otherwise return Create or Edit User view</returns>
        [HttpPost]
        [Authorize]
        [AppRoleValidation(AppUserRoleType.AgencyAdmin)]
        public ActionResult Create(UserModel user, int? facilityId)
        {
            ActionResult act = null;

            if (ModelState.IsValid)
            {
                // The duplicate email check runs only after model validation passes, and a
                // duplicate redisplays the form with an error on Email.
                if (UserService.UserData.EmailExists(user.Email))
                {
                    ModelState.AddModelError("Email", "Email already registered");
                    act = SetLookups(user);
                }
                else
                {
                    // The service gets the absolute Account/Verify/ address built from BaseUri,
                    // for use in the new account's verification.
                    UserService.CreateUser(user, facilityId, string.Format("{0}/Account/Verify/", BaseUri));
                    act = RedirectToAction("Home", "Public");
                }
            }
            else
            {
                act = SetLookups(user);
            }

            return act;
        }

        /// <summary>
        /// This method is used for controlling View User View
        /// </summary>
        /// <param name="id">User Id</param>
        /// <param name="facilityId">Facility ID</param>
        /// <returns>View User View</returns>
        [Authorize]
        public ActionResult ViewUser(int id, int facilityId = 0)
        {
            // Called before the user is loaded, with the facility id as given, including the
            // default of 0.
            SetSelectedFacility(facilityId);

            UserModel user = GetFacilityUser(id, facilityId);

            // Casting to Enum makes ToString give the value's name, which is stored as the list
            // filter.
            TempData["FilterBy"] = ((Enum)user.Type).ToString();

            return View(user);
        }

        /// <summary>
        /// Deletes the user role.
        /// </summary>
        /// <param name="facilityId">The facility id.</param>
        /// <returns>Return to Facility User view</returns>
        [Authorize]
        [AppRoleValidation(AppUserRoleType.FacilityAdmin, AppUserRoleType.AgencyAdmin)]
        public ActionResult DeleteUserRole(int id, int facilityId = 0)
        {
            // Any exception from the delete is logged and turned into a message. Either way the
            // action redirects to the facility's user list.
            try
            {
                UserService.DeleteUserRoles(id, facilityId);
                TempData["GlobalMessage"] = new SimpleMessage("Deleting user roles successfully", false);
            }
            catch (Exception ex)
            {
                Log.Error("Delete User Roles", ex);
                TempData["GlobalMessage"] = new SimpleMessage("Error in deleting user roles", false);
            }

            return RedirectToAction("FacilityUser", "Facility", new { id = facilityId });
        }

        /// <summary>
        /// Applies the same contact checks as the Profile post, but to the user nested inside
        /// ManageUserView. The error keys therefore use the User. prefix to match that form's field
        /// names.
        /// </summary>
        private void ValidateContacts(ModelStateDictionary modelState, ManageUserView profileUser)
        {
            // Phone/Fax
            for (int i = 0; i < profileUser.User.ContactPoints.Count; i++)
            {
                UserContactModel model = profileUser.User.ContactPoints[i];
                switch (model.Type)
                {
                    case ContactMethodType.Fax:
                    case ContactMethodType.Phone:
                    case ContactMethodType.Mobile:
                        if (!string.IsNullOrWhiteSpace(model.Value) && !_phoneNumberRegex.IsMatch(model.Value))
                        {
                            modelState.AddModelError(
                                "User.ContactPoints[" + i + "].Value",
                                "Contact Phone/Fax/Mobile format must be (###) ###-####");
                        }
                        break;
                    case ContactMethodType.Email:
                        if (!string.IsNullOrWhiteSpace(model.Value) && !_emailRegex.IsMatch(model.Value))
                        {
                            modelState.AddModelError(
                                "User.ContactPoints[" + i + "].Value",
                                "Contact Email format must be [user]@[domain]");
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Shows the view for adding a user.
        /// </summary>
        /// <param name="type">The user type.</param>
        /// <param name="facilityId">The facility model id.</param>
        /// <returns>Manage User view</returns>
        [Authorize]
        [AppRoleValidation(AppUserRoleType.AgencyAdmin)]
        [HttpGet]
        public ActionResult Add(string type, int? facilityId)
        {
            // The facility is selected only when an id is supplied.
            if (facilityId.HasValue)
            {
                SetSelectedFacility(facilityId.Value);
            }

            ManageUserView user = new ManageUserView();
            user.User = new UserModel();
            user.User.Status = EltatraUserStatusType.Active;
            // A new user starts Active with one empty contact row, so the ManageUser view has a
            // row to render.
            user.User.Type = (EltatraUserTypeType)Enum.Parse(typeof(EltatraUserTypeType), type, true);
            user.User.ContactPoints.Add(new UserContactModel());

            // Both role lists start empty rather than null, so the view can list them without null
            // checks.
            user.MainRoles = new List<AppUserRoleType>();
            user.SubRoles = new List<AppUserRoleType>();

            return View("ManageUser",user);
        }

        /// <summary>
        /// Adds the specified user.
        /// </summary>
        /// <param name="profileUser">The user.</param>
        /// <param name="facilityId">The facility model id.</param>
        /// <returns>Return to Facility User view</returns>
        [Authorize]
        [AppRoleValidation(AppUserRoleType.AgencyAdmin)]
        [HttpPost]
        public ActionResult Add(ManageUserView profileUser, int? facilityId)
        {
            ActionResult act = null;
            // FilterBy is set before validation so the list filter is kept even when the form is
            // redisplayed.
            TempData["FilterBy"] = ((Enum)profileUser.User.Type).ToString();

            ValidateContacts(ModelState, profileUser);
            // The existence lookup is skipped for blank emails, so a blank email gets no duplicate
            // error here.
            if (!string.IsNullOrWhiteSpace(profileUser.User.Email) && UserService.UserData.EmailExists(profileUser.User.Email))
            {
                ModelState.AddModelError("User.Email", "Email already registered.");
            }

            if (ModelState.IsValid)
            {
                // The user's roles are rebuilt from the two posted lists, main roles first. A list
                // is null when nothing in it was posted, and it is then skipped.
                profileUser.User.Roles = new List<AppUserRoleType>();
                if (profileUser.MainRoles != null) profileUser.User.Roles.AddRange(profileUser.MainRoles);
                if (profileUser.SubRoles != null) profileUser.User.Roles.AddRange(profileUser.SubRoles);
                UserService.CreateUser(profileUser.User, facilityId, string.Format("{0}/Account/Verify/", BaseUri));

                UserView userView = (UserView)HttpContext.Session[UserModel.SESSION_USER_KEY];

                TempData["GlobalMessage"] = 
                    new SimpleMessage(this.UserCreateConfirmationMessage, false);

                TempData["FilterBy"] = ((Enum)profileUser.User.Type).ToString();
                // The comparison uses a nullable int, so a null facilityId counts as not greater
                // than 0. For example, null or 0 redirects to User/List, while 7 redirects to
                // facility 7's user list.
                if (facilityId > 0)
                {
                    act = RedirectToAction("FacilityUser", "Facility", new { id = facilityId });
                }
                else
                {
                    act = RedirectToAction("List" , "User");
                }
            }
            else
            {
                // On errors, the ManageUser view is rendered by name because this action is Add.
                act = View("ManageUser", profileUser);
            }

            return act;
        }

        /// <summary>
        /// This method is used to show EditUser view.
        /// </summary>
        /// <param name="id">User Id</param>
        /// <param name="facilityId">Facility Id</param>
        /// <returns>Manage User view</returns>
        [Authorize]
        [AppRoleValidation(AppUserRoleType.FacilityAdmin, AppUserRoleType.AgencyAdmin)]
        public ActionResult ManageUser(int id, int facilityId = 0)
        {
            ActionResult act = null;

            // The referrer stored here is what the post reads back as the return URL.
            if (Request.UrlReferrer != null)
            {
                TempData["ReturnUrl"] = Request.UrlReferrer.AbsoluteUri;
            }

            SetSelectedFacility(facilityId);
            
            ManageUserView user = new ManageUserView();
            // Viewer and editor roles go to MainRoles; submitter, admin and acceptor roles go to
            // SubRoles. A role in neither group appears in neither list, and since the post
            // rebuilds Roles from these two lists, such a role is not carried through an edit.
            user.User = UserService.GetUser(id, facilityId);
            user.MainRoles = user.User.Roles.Where(r => r == AppUserRoleType.FacilityViewer || r == AppUserRoleType.FacilityEditor || r == AppUserRoleType.AgencyViewer || r == AppUserRoleType.AgencyEditor).ToList<AppUserRoleType>();
            user.SubRoles = user.User.Roles.Where(r => r == AppUserRoleType.FacilitySubmitter || r == AppUserRoleType.FacilityAdmin || r == AppUserRoleType.AgencySubmitter || r == AppUserRoleType.AgencyAdmin || r == AppUserRoleType.AgencyAcceptor).ToList<AppUserRoleType>();


            // Unlike the other actions, this one stores the filter in lower case.
            TempData["FilterBy"] = ((Enum)user.User.Type).ToString().ToLower();

            act = View(user);

            return act;
        }

        /// <summary>
        /// Updates the specified user.
        /// </summary>
        /// <param name="profileUser">The user.</param>
        /// <param name="facilityId">The facility id.</param>
        /// <returns>Return to Facility User view</returns>
        [HttpPost]
        [Authorize]
        [AppRoleValidation(AppUserRoleType.FacilityAdmin, AppUserRoleType.AgencyAdmin)]
        public ActionResult ManageUser(ManageUserView profileUser, int facilityId = 0)
        {
            ActionResult act = null;
            TempData["FilterBy"] = ((Enum)profileUser.User.Type).ToString();

            // validate contacts
            ValidateContacts(ModelState, profileUser);

            if (ModelState.IsValid)
            {
                profileUser.User.Roles = new List<AppUserRoleType>();
                if (profileUser.MainRoles != null) profileUser.User.Roles.AddRange(profileUser.MainRoles);
                if (profileUser.SubRoles != null) profileUser.User.Roles.AddRange(profileUser.SubRoles);
                // Only an agency administrator verifies a signer; other saves keep the stored value.
                if (!AppUser.User.Roles.Contains(AppUserRoleType.AgencyAdmin)) profileUser.User.IsElectronicSigVerified = UserService.GetUser(profileUser.User.Id).IsElectronicSigVerified;
                // A null result means the update was refused. The
                // LastFacilityAdministratorErrorMessage is then shown with its second argument set
                // to true, and the form is redisplayed.
                UserModel updatedUser = UserService.UpdateFacilityUser(profileUser.User, facilityId);

                // check and return...
                if (updatedUser == null)
                {
                    TempData["GlobalMessage"] = new SimpleMessage(this.LastFacilityAdministratorErrorMessage, true);
                    return View(profileUser);
                }
                
                // The message differs when the edited user's email matches the signed-in user's
                // from the session, so people editing themselves see
                // YourProfileUpdatedConfirmationMessage.
                UserView userView = (UserView)HttpContext.Session[UserModel.SESSION_USER_KEY];

                TempData["GlobalMessage"] =
                    (userView.User.Email == profileUser.User.Email) ? new SimpleMessage(this.YourProfileUpdatedConfirmationMessage, false) :
                    new SimpleMessage(this.ProfileUpdatedConfirmationMessage, false);

                // see if we can go back to original location...
                string returnUrl = TempData["ReturnUrl"] as string;

                // The return URL comes from the TempData entry the GET stored. Without it, the
                // user goes to Public/Home.
                if (string.IsNullOrEmpty(returnUrl))
                {
                    act = RedirectToAction("Home", "Public");
                }
                else
                {
                    act = new RedirectResult(returnUrl);
                }
            }
            else
            {
                act = View(profileUser);
            }

            return act;
        }

        /// <summary>
        /// Deletes the user.
        /// </summary>
        /// <param name="id">The id.</param>
        /// <returns></returns>
        [Authorize]
        [AppRoleValidation(AppUserRoleType.AgencyAdmin)]
        [HttpGet]
        public ActionResult Delete(int id)
        {
            // Each account action first loads the user to take its type for FilterBy, then makes
            // its change, sets a message, and redirects to the list.
            UserModel user = UserService.GetUser(id);
            TempData["FilterBy"] = ((Enum)user.Type).ToString();
            UserService.DeleteUser(id);
            TempData["GlobalMessage"] = new SimpleMessage("User has been successfully deleted.", false);
            return RedirectToAction("List");
        }

        /// <summary>
        /// Locks the account.
        /// </summary>
        /// <param name="id">The id.</param>
        /// <returns></returns>
        [Authorize]
        [AppRoleValidation(AppUserRoleType.AgencyAdmin)]
        [HttpGet]
        public ActionResult LockAccount(int id)
        {
            UserModel user = UserService.GetUser(id);
            TempData["FilterBy"] = ((Enum)user.Type).ToString();
            UserService.UpdateUserStatus(id, EltatraUserStatusType.Locked);
            TempData["GlobalMessage"] = new SimpleMessage("User's account has successfully been locked.", false);
            return RedirectToAction("List");
        }

        /// <summary>
        /// Unlocks the account.
        /// </summary>
        /// <param name="id">The id.</param>
        /// <returns></returns>
        [Authorize]
        [AppRoleValidation(AppUserRoleType.AgencyAdmin)]
        [HttpGet]
        public ActionResult UnlockAccount(int id)
        {
            UserModel user = UserService.GetUser(id);
            TempData["FilterBy"] = ((Enum)user.Type).ToString();
            UserService.UpdateUserStatus(id, EltatraUserStatusType.Active);
            // Unlocking sets the status back to Active and also retires the current password.
            UserService.RetirePassword(user);
            TempData["GlobalMessage"] = new SimpleMessage("User's account has successfully been unlocked.", false);
            return RedirectToAction("List");
        }

        /// <summary>
        /// Deactivates the account.
        /// </summary>
        /// <param name="id">The id.</param>
        /// <returns></returns>
        [Authorize]
        [AppRoleValidation(AppUserRoleType.AgencyAdmin)]
        [HttpGet]
        public ActionResult DeactivateAccount(int id)
        {
            UserModel user = UserService.GetUser(id);
            TempData["FilterBy"] = ((Enum)user.Type).ToString();
            UserService.UpdateUserStatus(id, EltatraUserStatusType.Inactive);
            TempData["GlobalMessage"] = new SimpleMessage("User's account has successfully been deactivated.", false);
            return RedirectToAction("List");
        }

        /// <summary>
        /// Resets the password.
        /// </summary>
        /// <param name="id">The id.</param>
        /// <returns></returns>
        [Authorize]
        [AppRoleValidation(AppUserRoleType.AgencyAdmin)]
        [HttpGet]
        public ActionResult ResetPassword(int id)
        {
            UserModel user = UserService.GetUser(id);
            TempData["FilterBy"] = ((Enum)user.Type).ToString();
            // The password is retired before Forgot is called with the Account/Verify/ base
            // address for the user's email.
            UserService.RetirePassword(user);
            UserService.Forgot(user.Email, string.Format("{0}/Account/Verify/", BaseUri));
            TempData["GlobalMessage"] = new SimpleMessage("User's password has successfully been reset.", false);
            return RedirectToAction("List");
        }

        /// <summary>
        /// Resets the security questions.
        /// </summary>
        /// <param name="id">The id.</param>
        /// <returns></returns>
        [Authorize]
        [AppRoleValidation(AppUserRoleType.AgencyAdmin)]
        [HttpGet]
        public ActionResult ResetSecurityQuestions(int id)
        {
            UserModel user = UserService.GetUser(id);
            TempData["FilterBy"] = ((Enum)user.Type).ToString();
            UserService.ResetSecurityQuestions(user);
            TempData["GlobalMessage"] = new SimpleMessage("User's security questions have successfully been reset.", false);
            return RedirectToAction("List");
        }

        /// <summary>
        /// Removes the specified id.
        /// </summary>
        /// <param name="id">The id.</param>
        /// <param name="facilityId">The facility id.</param>
        /// <returns></returns>
        [Authorize]
        [AppRoleValidation(AppUserRoleType.FacilityAdmin, AppUserRoleType.AgencyAdmin)]
        [HttpGet]
        public ActionResult Remove(int id, int facilityId)
        {
            // Works like DeleteUserRole, but without exception handling and with the user's type
            // stored as the filter first.
            UserModel user = UserService.GetUser(id);
            TempData["FilterBy"] = ((Enum)user.Type).ToString();
            UserService.DeleteUserRoles(id, facilityId);
            TempData["GlobalMessage"] = new SimpleMessage("User has been successfully removed from the facility.", false);
            return RedirectToAction("FacilityUser", "Facility", new { id = facilityId });
        }

        #region helper methods

        /// <summary>
        /// This method is to set User Lookup lists.
        /// </summary>
        /// <param name="user">User</param>
        /// <returns>Create or Edit User view</returns>
        private ActionResult SetLookups(UserModel user)
        {
            // Renders the view named after the current action with the given user as its model; no
            // lookup lists are loaded.
            return View(user);
        }

        /// <summary>
        /// This method is to get Facility User.
        /// </summary>
        /// <param name="userId">User Id</param>
        /// <param name="facilityId">Facility Id</param>
        /// <returns>User</returns>
        private UserModel GetFacilityUser(int userId, int facilityId = 0)
        {
            // Builds the user from three stores: the base record, the roles for the given
            // facility, and the contact points. It then pads the answers and contacts for display.
            UserModel user = UserService.UserData.GetById(userId);
            user.Roles = UserService.RoleData.GetFacilityRoles(userId, facilityId);
            user.ContactPoints = UserService.UserContactData.GetByUserId(userId);
            LoadProfileLookups(user);
            return user;
        }

        /// <summary>
        /// Determines whether the return url points to this site.
        /// </summary>
        /// <param name="url">The url.</param>
        /// <returns>True when the url is relative or on the current host</returns>
        private bool IsLocalReturnUrl(string url)
        {
            Uri uri;
            return Url.IsLocalUrl(url)
                || (Uri.TryCreate(url, UriKind.Absolute, out uri)
                    && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps)
                    && string.Equals(uri.Host, Request.Url.Host, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// The pattern matches the form (###) ###-####, where the area code must start with 2 to 9
        /// and the exchange with 1 to 9. For example, (212) 555-1234 matches, but (112) 555-1234
        /// and 212-555-1234 do not.
        /// </summary>
        private Regex _phoneNumberRegex = new Regex(@"^([\(]{1}[2-9]{1}[0-9]{2}[\)]{1}[ ]{1}[1-9]{1}[0-9]{2}[\-]{1}[0-9]{4})$", RegexOptions.Compiled);
        /// <summary>
        /// Email pattern used for Email contact points. It is compiled once per controller
        /// instance, like the phone pattern.
        /// </summary>
        private Regex _emailRegex = new Regex(@"^[a-z0-9!#$%&'*+/=?^_`{|}~-]+(?:\.[a-z0-9!#$%&'*+/=?^_`{|}~-]+)*@(?:[a-z0-9](?:[a-z0-9-]*[a-z0-9])?\.)+[a-z0-9](?:[a-z0-9-]*[a-z0-9])?$", RegexOptions.Compiled);

        #endregion
    }
}
