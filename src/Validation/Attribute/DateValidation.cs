/*
 * Defines data-annotation attributes for dates and for decimals of a set precision, each paired
 * with a model validator that sends a regex rule to the client. For dates, the server check and
 * the client check differ: the server parses with DateTime.TryParse, while the client uses the
 * year-first Pattern regex. Both attributes let null through, leaving absence to other rules.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Web.Mvc;


namespace Eltatra.Validation.Attribute
{
	public class DateValidation : ValidationAttribute
	{

		public DateValidation()
		{

			if (string.IsNullOrEmpty(this.ErrorMessage))
			{
				this.ErrorMessage = "Invalid date format.";
			}


		}

		public override bool IsValid(object value) {
			if(value == null) {
				return true;
			}

			DateTime result;
			return DateTime.TryParse(value.ToString(), out result);
		}

		public static string Pattern() {
			// The regex accepts years 1900 to 2099, months 01 to 12 and days 01 to 31, separated
			// by '-', space, '/' or '.'. For example, 2021-06-30 passes but 06/30/2021 does not,
			// even though TryParse may accept it.
			return @"^(19|20)\d\d[- /.](0[1-9]|1[012])[- /.](0[1-9]|[12][0-9]|3[01])$";
		}
	}

	public class DateValidator : DataAnnotationsModelValidator<DateValidation>
	{
		private readonly string _errorMessage;

		public DateValidator(ModelMetadata metadata, ControllerContext context, DateValidation attribute)
			: base(metadata, context, attribute)
		{
			_errorMessage = attribute.ErrorMessage;
		}

		public override IEnumerable<ModelClientValidationRule> GetClientValidationRules()
		{
			ModelClientValidationRegexRule mcvdr = new ModelClientValidationRegexRule(_errorMessage, DateValidation.Pattern());
			return new[] { mcvdr };
		}
	}

	public class DecimalValidationAttribute : ValidationAttribute
	{

		public string PrecisionFormat {
			get;
			set;
		}

		/// <summary>
		/// Initializes a new instance of the DecimalValidationAttribute class. 
		/// </summary>
		public DecimalValidationAttribute() {

			if (string.IsNullOrEmpty(this.ErrorMessage)) {
				this.ErrorMessage = "Invalid numeric value.";
			}

			
		}

		public override bool IsValid(object value) {
			if (value == null) {
				return true;
			}

			Regex r = new Regex(Pattern(PrecisionFormat));
			
				return r.IsMatch(value.ToString());
			
		}


		public static string Pattern(string precisionFormat) {

			// PrecisionFormat is 'integer digits,fraction digits'. For '5,2' the pattern is
			// ^-?0*\d{0,5}(\.\d{0,2})?$, so 12345.67 and -0012.5 match but 123.456 does not. A
			// null format, or one without a comma, throws.
			string[] items = precisionFormat.Split(',');

			StringBuilder rgxPattern = new StringBuilder(@"^-?0*\d{0,");

			rgxPattern.Append(items[0]);
			rgxPattern.Append(@"}(\.\d{0,");
			rgxPattern.Append(items[1]);
			rgxPattern.Append(@"})?$");

			return rgxPattern.ToString();
		}
	}

	public class DecimalValidator : DataAnnotationsModelValidator<DecimalValidationAttribute>{
		private readonly string _errorMessage;
		private readonly string _precisionFormat;

		public DecimalValidator(ModelMetadata metadata, ControllerContext context, DecimalValidationAttribute attribute)
			: base(metadata, context, attribute) {
			_errorMessage = attribute.ErrorMessage;
			_precisionFormat = attribute.PrecisionFormat;
		}

		public override IEnumerable<ModelClientValidationRule> GetClientValidationRules(){
			ModelClientValidationRegexRule mcvdr = new ModelClientValidationRegexRule(_errorMessage, DecimalValidationAttribute.Pattern(_precisionFormat));
			return new[] { mcvdr };
		}
	}
}
