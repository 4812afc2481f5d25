using System;
using System.Web.Mvc;
using Eltatra.Controllers;
using Eltatra.Models;
using Eltatra.ViewModels;

namespace Eltatra.Validation.Attribute
{
	/// <summary>
	/// Like AppRoleValidation, for actions on one facility: only the roles on the selected facility
	/// count (the user's roles on it and at agency level, as SelectedFacilityView holds them), so a
	/// user with no facility selected is turned away. The facility named by the request's
	/// facilityId is selected first, so its roles are the ones checked.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class | AttributeTargets.Method, Inherited = true, AllowMultiple = true)]
	public class AppFacilityRoleValidationAttribute : AppRoleValidationAttribute
	{
		public AppFacilityRoleValidationAttribute(params AppUserRoleType[] roles)
			: base(roles)
		{
		}

		public override void OnAuthorization(AuthorizationContext filterContext)
		{
			var controller = filterContext.Controller as BaseController;
			int facilityId;
			if (controller != null && controller.AppUser != null && int.TryParse(filterContext.HttpContext.Request["facilityId"], out facilityId) && facilityId > 0)
				controller.SetSelectedFacility(facilityId);

			base.OnAuthorization(filterContext);
		}

		protected override bool HasRole(UserView user)
		{
			return user.SelectedFacility != null && user.SelectedFacility.HasAnyRole(AllowedRoles);
		}
	}
}
