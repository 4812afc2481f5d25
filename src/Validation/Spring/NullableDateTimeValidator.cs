/*
 * Spring.NET required-value check for a nullable date, whose error goes to the key named by
 * Provider.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using log4net;
using Eltatra.Utility;
using Spring.Validation;

/// <summary>
/// This validator is used to vaslidate for Nullable[Type], but fails when the { value = null }
/// </summary>
namespace Eltatra.Validation.Spring
{
	public class NullableDateTimeValidator : RequiredValidator
	{
		/// <summary>
		/// The Logger
		/// </summary>
		internal static ILog Log;
		public string Provider
		{
			get;
			set;
		}

		public string MessageId
		{
			get;
			set;
		}

		public NullableDateTimeValidator() {
			Log = LogManager.GetLogger(GetType());
		}

		public override bool Validate(object validationContext, IDictionary contextParams, IValidationErrors errors)
		{
			Log.DebugFormat("Validate({0},{1},{2})", validationContext, contextParams, errors);
			bool valid = true;

			IValidationContextProvider _Provider = validationContext as IValidationContextProvider;


			if (EvaluateWhen(validationContext, contextParams))
			{
				Nullable<DateTime> val = EvaluateTest(validationContext, contextParams) as Nullable<DateTime>;

				// DateTime.MinValue counts as missing, just as null does, matching what
				// NullableDateTimeConverter produces for a null.
				if (val.HasValue == false || val.Value == DateTime.MinValue)
				{

						// The validated object must implement IValidationContextProvider here,
						// because its ValidationContxt is read directly.
						errors.AddError(Provider, new ErrorMessage(MessageId, new object[] { _Provider.ValidationContxt }));
						valid = false;
					
				}
				
			}

			// Returns only this check's result, not whether the shared errors collection is empty.
			return valid;
		}
	}
}
