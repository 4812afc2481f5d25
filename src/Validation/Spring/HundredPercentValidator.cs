/*
 * Spring.NET validator that checks whether the Select property of the items in the Test collection
 * sums to 100. When the When expression holds, it walks the items once, adding non-null values and
 * keeping the item count and the last item's context provider. On failure it reports one error
 * against the last item's field.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using log4net;
using Eltatra.Models;
using Eltatra.Utility;
using Spring.Expressions;
using Spring.Objects;
using Spring.Validation;

namespace Eltatra.Validation.Spring
{
	public class HundredPercentValidator : BaseSimpleValidator
	{


		/// <summary>
		/// The Logger
		/// </summary>
		internal static ILog Log;


		public string ProviderFormat {
			get;
			set;
		}


		public string MessageId {
			get;
			set;
		}

		public string Select {
			get;
			set;
		}

		public HundredPercentValidator() {
			Log = LogManager.GetLogger(GetType());
		}

		public override string ToString() {
			return ReflectionUtility.GetPublicPropertiesString(this);
		}

		public override bool Validate(object validationContext, IDictionary contextParams, IValidationErrors errors) {
			Log.DebugFormat("Validate({0},{1},{2})", validationContext, contextParams, errors);
			if(string.IsNullOrEmpty(Select)) {
				throw new ArgumentNullException("Select");
			}
			

			if (EvaluateWhen(validationContext, contextParams))
			{
				

				Object _Object = EvaluateTest(validationContext, contextParams);
				IEnumerable Enumerable = _Object as IEnumerable;

				IEnumerator Enumerator = Enumerable.GetEnumerator();

				IValidationContextProvider Provider = null;

				int Index = 0;
				decimal total = 0;
				while (Enumerator.MoveNext() == true){

					Object _Value = Enumerator.Current;

					Log.DebugFormat("Validating: {0}", _Value);

					ObjectWrapper ValueInstance = new ObjectWrapper(_Value);

					Object ValueToAdd = ValueInstance.GetPropertyValue(Select);


					Provider = _Value as IValidationContextProvider;
					if(ValueToAdd!=null)
						total += Convert.ToDecimal(ValueToAdd);

					Index++;

				}

				// Convert.ToInt32 rounds to the nearest integer with ties to even, so totals from
				// 99.5 to 100.5 pass. For example, 33.3 + 33.3 + 33.4 gives 100.
				int value = Convert.ToInt32(total);

				if(value != 100) {
					// With ProviderFormat 'Rows[{0}].' and three items, the error key is
					// 'Rows[2].' plus Select. An empty collection gives index -1.
					string ProviderProperty = string.Format(this.ProviderFormat, Index-1) + Select; //(count - 1) to get the last index
					
					errors.AddError(ProviderProperty, new ErrorMessage(MessageId, new object[] { Provider == null ? null : Provider.ValidationContxt })); 
				}

			}

			// Returns whether the shared errors collection is empty, so errors added earlier by
			// other validators also make this false.
			return errors.IsEmpty;
		}

		protected override bool Validate(object objectToValidate) {
			return this.Validate(objectToValidate, null, new ValidationErrors());
		}
	}
}
