using System;
using System.Collections;
using System.ComponentModel.DataAnnotations;
using System.Text;
using System.Web;
using Spring.Core;
using Spring.Expressions;
using Spring.Validation;
using Eltatra.Utility;

namespace Eltatra.Validation.Spring
{
    /// <summary>
    /// Validator based on RegularExpressionValidator that generates a regularexpression based on the supplied precisionformat property.
    /// </summary>
    public class DecimalValidator : RegularExpressionValidator 
    {
        internal static log4net.ILog Log;

        private string precisionFormat;

        public string PrecisionFormat
        {
            get { return precisionFormat; }
            set { precisionFormat = value; }
        }

        public DecimalValidator()
            : base()
        {
            Log = log4net.LogManager.GetLogger(GetType());
        }

        public override bool Validate(object validationContext, IDictionary contextParams, IValidationErrors errors)
        {
            Log.DebugFormat("Validate({0},{1},{2})", validationContext, contextParams, errors);

            // Rebuilt on each call, so a change to PrecisionFormat takes effect at the next
            // validation.
            base.Expression = Pattern(PrecisionFormat);

            return base.Validate(validationContext, contextParams, errors);
        }

        /// <summary>
        /// PrecisionFormat must be "integerDigits,fractionDigits". With "4,3" the pattern is
        /// "^-?0*\d{0,4}(\.\d{0,3})?$", which accepts "-0012.345" and rejects "12345". With no
        /// comma, parts[1] throws IndexOutOfRangeException, and a null format throws.
        /// </summary>
        public static string Pattern(string precisionFormat)
        {
            string[] parts = precisionFormat.Split(new char[] { ',' });

            // "0*" lets leading zeros through without counting toward the integer digit limit.
            StringBuilder sb = new StringBuilder("^-?0*\\d{0,");

            sb.Append(parts[0]);
            sb.Append("}(\\.\\d{0,");
            sb.Append(parts[1]);
            // Both parts may be empty, so "", "-" and "." also match.
            sb.Append("})?$");

            /*
             * ^-?0*\d{0,precision[0]}(\.\d{0,precision[1]})?$
             * 
             * "^" asserts position at start of the string
             * "-?" matches the character “-” literally (case sensitive)
             * "0*" matches the character “0” literally (case sensitive) 
             *      between zero and unlimited times, as many times as 
             *      possible, giving back as needed (greedy)
             * "\d" matches a single character that is a “digit” 0-9)
             * "{0,4}" Quantifier — Matches between 0 and 4 times, as 
             *      many times as possible, giving back as needed (greedy)
             * "(" group and capture to 1:
             * "\.", matches the character “.” literally (case sensitive)
             * "\d" matches a single character that is a “digit”
             * "{0,3}" Quantifier — Matches between 0 and 3 times, as 
             *      many times as possible, giving back as needed (greedy)
             * ")?" end of group, between zero and one times
             * "$" Assert position at the end of the string (or before the
             *      line break at the end of the string, if any)
             */

            return sb.ToString();
        }

        protected override bool Validate(object objectToValidate)
        {
            return base.Validate(objectToValidate);
        }

    }
}
