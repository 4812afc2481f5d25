using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Script.Serialization;

namespace Eltatra.Models
{
    /// <summary>
    /// Application user (SEC_USER); the e-mail address is the login name.
    /// </summary>
    public class UserModel : BaseIdentityModel
    {
        /// <summary>
        /// Session key under which the signed-in user's view is kept.
        /// </summary>
        public const string SESSION_USER_KEY = "SessionUser";

        public virtual string Email { get; set; }
        public virtual EltatraUserStatusType Status { get; set; }
        public virtual EltatraUserTypeType Type { get; set; }
        public virtual string FullName { get; set; }
        public virtual string Title { get; set; }
        public virtual string Org { get; set; }
        public virtual bool IsElectronicSigVerified { get; set; }
        public virtual DateTime? LastLogin { get; set; }
        public virtual int FailedPasswordAttemptCount { get; set; }
        public virtual int FailedSecurityQuestionAnswerCount { get; set; }

        /// <summary>
        /// Roles in force, including those of the selected facility.
        /// </summary>
        public virtual List<AppUserRoleType> Roles { get; set; }

        /// <summary>
        /// Every role of the user, on any facility.
        /// </summary>
        public virtual List<AppUserRoleType> AllRoles { get; set; }

        public virtual List<UserContactModel> ContactPoints { get; set; }
        [ScriptIgnore]
        public virtual List<UserAnswerModel> ContactSecAnswers { get; set; }
        public virtual List<FacilityModel> Facilities { get; set; }

        /// <summary>
        /// The roles in force, comma separated.
        /// </summary>
        public virtual string AssignedRoles
        {
            get { return Roles == null ? string.Empty : string.Join(", ", Roles); }
        }

        public UserModel()
        {
            Roles = new List<AppUserRoleType>();
            AllRoles = new List<AppUserRoleType>();
            ContactPoints = new List<UserContactModel>();
            ContactSecAnswers = new List<UserAnswerModel>();
            Facilities = new List<FacilityModel>();
        }

        public virtual bool IsAgencyUser()
        {
            return Type == EltatraUserTypeType.Agency;
        }

        /// <summary>
        /// True when at least five answered challenge questions differ in question and in answer.
        /// </summary>
        public virtual bool HasFiveUniqueQuestionsAndAnswers()
        {
            var answered = ContactSecAnswers.Where(x => !string.IsNullOrWhiteSpace(x.Question) && !string.IsNullOrWhiteSpace(x.Answer)).ToList();
            return answered.Select(x => x.Question).Distinct().Count() >= 5
                   && answered.Select(x => x.Answer).Distinct().Count() >= 5;
        }

        /// <summary>
        /// Clears the entered answers so that they must all be given again.
        /// </summary>
        public virtual void InvalidateSecurityQuestions()
        {
            foreach (var answer in ContactSecAnswers)
            {
                answer.Answer = string.Empty;
            }
        }
    }
}
