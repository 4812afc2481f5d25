/*
 * Wraps the ASP.NET session of the current request as typed properties for the current report, the
 * release point list filter and the signed-in user. Get and SetSessionVar are the shared path: a
 * missing key reads back as default(T), and storing null removes the key. CurrentUserView does not
 * use them and writes its session entry directly. RestoreUserSession rebuilds the user entry from
 * an authenticated visit.
 */
using Eltatra.Models;
using Eltatra.Service;
using Eltatra.ViewModels;
using System;
using System.Collections.Generic;
using System.Web;


namespace Eltatra.Utility
{	
	public static class SessionUtility
	{
		private const string FILTERED_RELEASE_POINT_IDS = "FilteredReleasePointIds";
		private const string LAST_RELEASE_POINT_FILTER_VALUE = "LastReleasePointListFilterValue";
		private const string CURRENT_REPORT = "CurrentReport";

		public static AgencyReport CurrentReport
		{
			get { return SessionUtility.Get<AgencyReport>(CURRENT_REPORT); }
			set { SessionUtility.SetSessionVar<AgencyReport>(CURRENT_REPORT, value); }
		}

		public static int GetCurrentReportYear()
		{
			// A stored report's Number is used as the year. With no report in session, the current
			// calendar year is returned.
			return (CurrentReport != null) ? CurrentReport.Number : DateTime.Now.Year;
		}

		public static int[] FilteredReleasePointIds
		{
			get { return SessionUtility.Get<int[]>(FILTERED_RELEASE_POINT_IDS); }
			set { SessionUtility.SetSessionVar<int[]>(FILTERED_RELEASE_POINT_IDS, value); }
		}

		public static string LastReleasePointListFilterValue
		{
			get { return SessionUtility.Get<string>(LAST_RELEASE_POINT_FILTER_VALUE); }
			set { SessionUtility.SetSessionVar<string>(LAST_RELEASE_POINT_FILTER_VALUE, value); }
		}

		public static T Get<T>(string key)
		{
			object objVal = HttpContext.Current.Session[key];

			if (objVal == null)
				return default(T);

			// A stored value of another type throws InvalidCastException here instead of returning
			// default.
			return (T)objVal;
		}

		public static void SetSessionVar<T>(string key, T value)
		{
			if (value == null)
			{
				HttpContext.Current.Session.Remove(key);
			}
			else
			{
				HttpContext.Current.Session[key] = value;
			}
		}

		public static UserModel CurrentUser
		{
			get
			{
				if (SessionUtility.CurrentUserView != null)
				{
					return CurrentUserView.User;
				}
				else
					return null;
			}
		}

		public static UserView CurrentUserView
		{
			get { return HttpContext.Current.Session[UserModel.SESSION_USER_KEY] as UserView; }
			set { HttpContext.Current.Session[UserModel.SESSION_USER_KEY] = value; }
		}

		/* Returns true is user session has been restored */
		public static bool RestoreUserSession(IUserService userService)
		{
			UserView userView = new UserView();
			
			EltatraVisit visit = AppUtility.GetVisit();
			if (visit != null && visit.IsAuthenticated)
			{
				// The user is looked up by the visit's Id, and the new view replaces any user view
				// already in session.
				userView.User = userService.GetUser(visit.Id);
				CurrentUserView = userView;

				return true;
			}

			return false;
		}

	}

}
