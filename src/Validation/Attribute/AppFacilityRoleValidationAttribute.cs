using System;
using Eltatra.Models;
using Eltatra.ViewModels;

namespace Eltatra.Validation.Attribute
{
	/// <summary>
	/// Like AppRoleValidation, for actions on one facility: only the roles on the selected facility
	/// count (the user's roles on it and at agency level, as SelectedFacilityView holds them), so a
	/// user with no facility selected is turned away.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class | AttributeTargets.Method, Inherited = true, AllowMultiple = true)]
	public class AppFacilityRoleValidationAttribute : AppRoleValidationAttribute
	{
		public AppFacilityRoleValidationAttribute(params AppUserRoleType[] roles)
			: base(roles)
		{
		}

		protected override bool HasRole(UserView user)
		{
			return user.SelectedFacility != null && user.SelectedFacility.HasAnyRole(AllowedRoles);
		}
	}
}
