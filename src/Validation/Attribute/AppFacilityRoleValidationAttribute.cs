using System;
using System.Web.Mvc;
using Eltatra.Controllers;
using Eltatra.Models;

namespace Eltatra.Validation.Attribute
{
	/// <summary>
	/// Like AppRoleValidation, for actions on one facility: the facility named by the request's
	/// facilityId becomes the selected facility first, so its roles are the ones checked.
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
	}
}
