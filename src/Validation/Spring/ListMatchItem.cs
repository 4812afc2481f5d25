/*
 * Spring.NET validator that checks each item of the Test collection against a property of the
 * validated object. For every item and every Keys entry, the item property named by the key is
 * compared as text with the object's ItemToMatch property. A mismatch adds an error under the
 * item's formatted prefix plus the entry's value. Keys and ItemToMatch must both be set.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using log4net;
using Spring.Expressions;
using Spring.Objects;
using Spring.Util;
using Spring.Validation;
using Eltatra.Utility;


namespace Eltatra.Validation.Spring
{
	public class ListMatchItem : BaseSimpleValidator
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

		public string ItemToMatch
		{
			get;
			set;
		}

		public ListMatchItem() {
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

			if(ItemToMatch == null) {
				throw new ArgumentNullException("Keys");
			}

			if (EvaluateWhen(validationContext, contextParams))
			{
				Object _Object = EvaluateTest(validationContext, contextParams);

				IEnumerable Enumerable = _Object as IEnumerable;

				IEnumerator Enumerator = Enumerable.GetEnumerator();

				int Index = 0;
				while (Enumerator.MoveNext() == true)
				{

					Object _Value = Enumerator.Current;

					Log.DebugFormat("Validating: {0}", _Value);

					ObjectWrapper ValidationContext = new ObjectWrapper(validationContext);

					ObjectWrapper CurrentLocation = new ObjectWrapper(_Value);

					// Items that do not implement IValidationContextProvider pass a null message
					// argument.
					IValidationContextProvider _Provider = _Value as IValidationContextProvider;




					// Keys maps an item property name to the suffix of the error key. For example,
					// with ProviderFormat 'Rows[{0}].', an entry Year to 'Year', a context value
					// of 2020 and a second item whose Year is 2019, an error is added at
					// 'Rows[1].Year'.
					foreach (KeyValuePair<string, string> KeyValue in Keys)
					{

						try {
							string CurrentPrefix = string.Format(this.ProviderFormat, Index);
							
							Object CurValue = CurrentLocation.GetPropertyValue(KeyValue.Key);

							Object ItemToMatchValue = ValidationContext.GetPropertyValue(ItemToMatch);



							// A null ItemToMatch value flags every key of every item, since
							// nothing can match it.
							if(ItemToMatchValue == null) {
								string ProviderProperty = CurrentPrefix + KeyValue.Value;
								Log.DebugFormat("List Provider: {0}", ProviderProperty);
								errors.AddError(ProviderProperty, new ErrorMessage(this.MessageId, new object[] { _Provider==null?null:_Provider.ValidationContxt }));


							}else if(CurValue == null || CurValue.ToString() != ItemToMatchValue.ToString()) {

								string ProviderProperty = CurrentPrefix + KeyValue.Value;
								Log.DebugFormat("List Provider: {0}", ProviderProperty);
								errors.AddError(ProviderProperty, new ErrorMessage(this.MessageId, new object[] { _Provider == null ? null : _Provider.ValidationContxt }));
							}





						} catch (Exception e) {
							// A failed property lookup is only logged, so that key adds no error
							// for that item.
							Log.ErrorFormat("Error while getting {0} value from {1}. Exception: {2}", KeyValue.Key, CurrentLocation.WrappedInstance, ExceptionUtility.GetDeepExceptionMessageOnly(e));
						}
					}

					Index++;
				}

			}

			return errors.IsEmpty;
		}

		protected override bool Validate(object objectToValidate)
		{
			return this.Validate(objectToValidate, null, new ValidationErrors());
		}

	}
}
