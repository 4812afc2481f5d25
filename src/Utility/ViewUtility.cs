/*
 * Helpers for views that read the current user from the ASP.NET session under
 * UserModel.SESSION_USER_KEY and answer view questions: the user's selected facility, role and
 * type checks, typed dictionary lookups, display strings for JavaScript and HTML, and a status
 * select list. The check methods return false rather than throwing when the session has no user or
 * the user view has no User. Each call reads HttpContext.Current, so these run only inside a
 * request that has session state.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using System.Web;
using System.ComponentModel.DataAnnotations;
using System.Web.Mvc;
using System.Linq.Expressions;
using Eltatra.ViewModels;
using Eltatra.Models;

namespace Eltatra.Utility
{
	/// <summary>
	/// Helper methods for the view
	/// </summary>
	public static class ViewUtility
	{
	    public static UserView GetCurrentUser()
	    {
            // The as cast yields null when the session has no entry under the key or the entry is
            // not a UserView, so callers get null instead of an exception.
            UserView currentUser = HttpContext.Current.Session[UserModel.SESSION_USER_KEY] as UserView;
            return currentUser;
	    }

        public static SelectedFacilityView GetSelectedFacility()
        {
            SelectedFacilityView selectedFacility = null;
            UserView currentUser = GetCurrentUser();
            // With no user in session the result stays null; otherwise it is whatever facility the
            // user view currently holds, which may itself be null.
            if (currentUser != null)
            {
                selectedFacility = currentUser.SelectedFacility;                
            }
            return selectedFacility;            
        }


        /// <summary>
        /// Pass-through method to ViewData.Get
        /// </summary>
        public static T Get<T>(IDictionary<string, object> dict, string key)
        {
            // default(T) is returned for a null dictionary, an empty key or a missing key, so
            // Get<int>(dict, "x") with no "x" entry yields 0; a stored value that is not a T makes
            // the cast throw InvalidCastException.
            T val = default(T);

            if (dict != null && !string.IsNullOrEmpty(key) && dict.ContainsKey(key))
                val = (T)dict[key];

            return val;
        }

        /// <summary>
        /// View model bools to strings for use in javascript
        /// </summary>
        public static string GetViewBool(bool val)
        {
            // bool.ToString gives "True" or "False"; lowering it yields the JavaScript literals
            // true and false.
            return val.ToString().ToLower();
        }

        public static string AgencyRoleNames()
        {
            UserView user = HttpContext.Current.Session[UserModel.SESSION_USER_KEY] as UserView;
            return user.User.AssignedRoles;
        }

        public static bool IsAgencyUser()
        {
            UserView user = HttpContext.Current.Session[UserModel.SESSION_USER_KEY] as UserView;            
            // This tests the user's Type field, while the methods below test membership in the
            // Roles collection.
            return user != null && user.User != null && user.User.Type == EltatraUserTypeType.Agency;
        }

        public static bool IsAgencyAdmin()
        {
            UserView user = HttpContext.Current.Session[UserModel.SESSION_USER_KEY] as UserView;
            // The null checks short-circuit left to right, so Roles is only read once both the
            // user view and its User exist.
            return (user != null && user.User != null && user.User.Roles.Contains(AppUserRoleType.AgencyAdmin));
        }

        /// <summary>
        /// Returns true if the user has AgencyAcceptor privileges
        /// </summary>
        public static bool IsAgencyAccepter()
        {
            UserView user = HttpContext.Current.Session[UserModel.SESSION_USER_KEY] as UserView;
            return (user != null && user.User != null && user.User.Roles.Contains(AppUserRoleType.AgencyAcceptor));
        }

        /// <summary>
        /// Returns true if the user has AgencyEditor privileges
        /// </summary>
        public static bool IsAgencyEditor()
        {
            UserView user = HttpContext.Current.Session[UserModel.SESSION_USER_KEY] as UserView;
            return (user != null && user.User != null && user.User.Roles.Contains(AppUserRoleType.AgencyEditor));
        }

        public static bool IsAgencySubmitter()
        {
            UserView user = HttpContext.Current.Session[UserModel.SESSION_USER_KEY] as UserView;
            return (user != null && user.User != null && user.User.Roles.Contains(AppUserRoleType.AgencySubmitter));
        }

        public static bool IsAgencyViewer()
        {
            UserView user = HttpContext.Current.Session[UserModel.SESSION_USER_KEY] as UserView;
            return (user != null && user.User != null && user.User.Roles.Contains(AppUserRoleType.AgencyViewer));
        }



        //Use to get a reference to the dictionary
        public static Dictionary<string, PageFieldModel> PageFields(TempDataDictionary tempData)
        {
            // The as cast returns null when TempData has no "PageFields" entry or the entry is not
            // this dictionary type.
            return tempData["PageFields"] as Dictionary<string, PageFieldModel>;            
        }
        

        public static bool IsEditor()
        {
            UserView user = HttpContext.Current.Session[UserModel.SESSION_USER_KEY] as UserView;
            // True when the user holds either the agency editor or the facility editor role;
            // holding both counts the same as holding one.
            return (user != null && user.User != null 
                && (user.User.Roles.Contains(AppUserRoleType.AgencyEditor) 
                  || user.User.Roles.Contains(AppUserRoleType.FacilityEditor)));
        }



        public static bool ReportInProcess(AgencyReport report)
        {
            // For agency users a report counts as in process only while its Status is UnderReview;
            // for every other user the report's own IsInProcess flag decides.
            if (SessionUtility.CurrentUser.IsAgencyUser())
            {
                return report.Status == ReportStatus.UnderReview;
            }
            else
            {
                return report.IsInProcess;
            }
        }

        

        /// <summary>
        /// "Last Updated by" display for report statuses
        /// </summary>
        public static string LastEditedBy(BaseAuthoredModel obj)
        {
            // An empty string is returned unless both the updater and the timestamp are present,
            // so half-filled records show nothing.
            if (obj.LastUpdatedBy == null || !obj.LastUpdated.HasValue)
                return "";

            // The format uses a 12-hour clock with an AM/PM designator, so an update at 14:05
            // shows its date followed by 02:05 PM on the line after the <br>.
            return obj.LastUpdatedBy.FullName + "<br>" + obj.LastUpdated.Value.ToString("yyyy-MM-dd hh:mm tt");
        }

        /// <summary>
        /// Returns a list of SelectedList items based off EltatraUserStatusType enum values
        /// </summary>
        public static IEnumerable<SelectListItem> GetUserStatusSelectItems()
        {
            // Text and Value are both the enum member name, in the fixed order Active, Inactive,
            // Locked; only these three values appear.
            return new List<SelectListItem>
            {                
                new SelectListItem {
                    Text = EltatraUserStatusType.Active.ToString(), 
                    Value = EltatraUserStatusType.Active.ToString() },

                new SelectListItem {
                    Text = EltatraUserStatusType.Inactive.ToString(), 
                    Value = EltatraUserStatusType.Inactive.ToString() },

                new SelectListItem {
                    Text = EltatraUserStatusType.Locked.ToString(), 
                    Value = EltatraUserStatusType.Locked.ToString() }
            };
        }

    }
}
