using System;
using System.ComponentModel.DataAnnotations;
using Eltatra.Utility;

namespace Eltatra.Validation.Attribute
{
	/// <summary>
	/// Required only for facility users; agency users may leave the field empty.
	/// </summary>
	public class RequiredForFacility : RequiredAttribute
	{
		public override bool IsValid(object value)
		{
			// Needs a user in session, otherwise this throws.
			if (SessionUtility.CurrentUser.IsAgencyUser()) //the user is not facility, No need to validate.
			{
				return true;
			}
			else
				return base.IsValid(value);
		}
	}
}
