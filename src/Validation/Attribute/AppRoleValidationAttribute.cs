using System;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using System.Web.Routing;
using Eltatra.Models;
using Eltatra.ViewModels;

namespace Eltatra.Validation.Attribute
{
	/// <summary>
	/// Lets in a signed-in user who holds any of the given roles, either as the user's own roles or
	/// on the selected facility (as the session's UserView holds them). A signed-in user without the
	/// role is sent to Errors/AccessDenied; without a user in session the request is unauthorized.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class | AttributeTargets.Method, Inherited = true, AllowMultiple = true)]
	public class AppRoleValidationAttribute : AuthorizeAttribute
	{
		public AppRoleValidationAttribute(params AppUserRoleType[] roles)
		{
			AllowedRoles = roles;
		}

		public AppUserRoleType[] AllowedRoles { get; private set; }

		protected override bool AuthorizeCore(HttpContextBase httpContext)
		{
			UserView user = GetUserView(httpContext);
			return user != null && user.User != null && HasRole(user);
		}

		/// <summary>
		/// True when the user's own roles or the roles on the selected facility include an allowed one.
		/// </summary>
		protected virtual bool HasRole(UserView user)
		{
			if (user.User.Roles != null && user.User.Roles.Any(r => AllowedRoles.Contains(r)))
				return true;

			return user.SelectedFacility != null && user.SelectedFacility.HasAnyRole(AllowedRoles);
		}

		protected override void HandleUnauthorizedRequest(AuthorizationContext filterContext)
		{
			UserView user = GetUserView(filterContext.HttpContext);
			if (user == null || user.User == null)
			{
				base.HandleUnauthorizedRequest(filterContext);
				return;
			}

			filterContext.Result = new RedirectToRouteResult(new RouteValueDictionary { { "controller", "Errors" }, { "action", "AccessDenied" } });
		}

		private static UserView GetUserView(HttpContextBase httpContext)
		{
			return httpContext.Session == null ? null : httpContext.Session[UserModel.SESSION_USER_KEY] as UserView;
		}
	}
}
