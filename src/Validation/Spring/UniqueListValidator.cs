/*
 * Spring.NET validator that flags repeated rows in the Test collection. Each item's Keys
 * properties are read, turned to text and joined with '-', and a joined value already seen marks
 * that item with one error per key. The first occurrence stays unflagged, and only later copies
 * are reported. A Test result that is not enumerable adds nothing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using log4net;
using Eltatra.Utility;
using Spring.Objects;
using Spring.Util;
using Spring.Validation;

namespace Eltatra.Validation.Spring
{
	public class UniqueListValidator : BaseSimpleValidator
	{

		/// <summary>
		/// The Logger
		/// </summary>
		internal static ILog Log;
		public string ProviderFormat
		{
			get;
			set;
		}

		public string MessageId
		{
			get;
			set;
		}

		public Dictionary<string, string> Keys
		{
			get;
			set;
		}

		public UniqueListValidator() {
			Log = LogManager.GetLogger(GetType());
		}

		public override string ToString() {
			return ReflectionUtility.GetPublicPropertiesString(this);
		}

		public override bool Validate(object validationContext, IDictionary contextParams, IValidationErrors errors)
		{
			Log.DebugFormat("Validate({0},{1},{2})", validationContext, contextParams, errors);
			if (Keys == null)
			{
				throw new ArgumentNullException("Keys");
			}

			if (EvaluateWhen(validationContext, contextParams))
			{
				Object _Object = EvaluateTest(validationContext, contextParams);
				IEnumerable Enumerable = _Object as IEnumerable;
				if (Enumerable == null)
				{
					return errors.IsEmpty;
				}

				IEnumerator Enumerator = Enumerable.GetEnumerator();

				int Index = 0;
				List<string> PreviousValue = new List<string>();

				while (Enumerator.MoveNext() == true)
				{

					Object _Value = Enumerator.Current;

					Log.DebugFormat("Validating: {0}", _Value);

					ObjectWrapper CurrentLocation = new ObjectWrapper(_Value);

					IValidationContextProvider _Provider = _Value as IValidationContextProvider;

					List<String> ValueList = new List<string>();
					foreach (KeyValuePair<string, string> item in this.Keys)
					{
						KeyValuePair<string, string> KeyValue = item;

						try
						{
							Object CurValue = CurrentLocation.GetPropertyValue(KeyValue.Key);

							// A null property counts as an empty part, so with two keys an
							// all-null row joins to '-', which is non-empty and is still compared.
							ValueList.Add(CurValue == null ? string.Empty : CurValue.ToString());
						}
						catch (Exception e)
						{
							Log.ErrorFormat("Error while getting {0} value from {1}. Exception: {2}", KeyValue.Key, CurrentLocation.WrappedInstance, ExceptionUtility.GetDeepExceptionMessageOnly(e));
						}
					}

					// The '-' join can make different rows equal: ('A-B','C') and ('A','B-C') both
					// give 'A-B-C'. A failed lookup drops its part entirely.
					string currentJoined = string.Join("-", ValueList.ToArray());

					if (!string.IsNullOrEmpty(currentJoined) && PreviousValue.Contains(currentJoined)){

						// For Keys Code to 'Code' and Unit to 'Unit', ProviderFormat 'Rows[{0}].'
						// and rows (A,1), (B,2), (A,1), the third row gets errors at
						// 'Rows[2].Code' and 'Rows[2].Unit'.
						string CurrentPrefix = string.Format(this.ProviderFormat, Index);
						foreach (KeyValuePair<string, string> item in this.Keys) {
							KeyValuePair<string, string> KeyValue = item;
							string ProviderProperty = CurrentPrefix + KeyValue.Value;
							Log.DebugFormat("List Provider: {0}", ProviderProperty);
							errors.AddError(ProviderProperty, new ErrorMessage(this.MessageId, new object[] { _Provider == null ? null : _Provider.ValidationContxt }));
						}

					}else{

						PreviousValue.Add(currentJoined);
					}

					Index++;

				}

			}

			// Reports whether the shared errors collection is empty, including errors added by
			// earlier validators.
			return errors.IsEmpty;
		}

		protected override bool Validate(object objectToValidate)
		{
			return this.Validate(objectToValidate, null, new ValidationErrors());
		}

	}
}
