using System;
using System.Web;
using System.Collections.Generic;
using System.Collections;
using System.Text.RegularExpressions;
using Spring.Core;
using Spring.Validation;
using Eltatra.Models;
using Eltatra.ViewModels;
using Eltatra.Utility;

namespace Eltatra.Validation.Spring
{
    public class FieldValidator : BaseValidator
    {
        /// <summary>
        /// Assigned by every constructor, so the logger is named after whichever type was built
        /// last.
        /// </summary>
        internal static log4net.ILog Log;

        private EltatraViewType viewType;
        public EltatraViewType ViewType
        {
            get { return viewType; }
            set { viewType = value; }
        }

        private string idPrefix;
        public string IdPrefix
        {
            get { return idPrefix; }
            set { idPrefix = value; }
        }

        private object test;
        public object Test
        {
            get { return test; }
            set { test = value; }
        }

        /// <summary>
        /// Validator that will check a list of Eltatra.ViewModels.CustomFieldView to ensure that the field's Value is appropriately formatted.
        /// This validator does *not* implicitly validate the Value if it is null or empty, in which case it's validation treated as successful.
        /// </summary>
        public FieldValidator()
            : base()
        {
            Log = log4net.LogManager.GetLogger(GetType());
        }

        public override string ToString()
        {
            return ReflectionUtility.GetPublicPropertiesString(this);
        }

        /// <summary>
        /// Expects a List&lt;CustomFieldView&gt; and reports errors under "CustomFields[i]". Each
        /// field yields at most one required, bool, date or number error; a value that passes its
        /// type check is still tested against a pattern. Returns true only when the shared errors
        /// collection is empty.
        /// </summary>
        public override bool Validate(object validationContext, IDictionary contextParams, IValidationErrors errors)
        {
            Log.DebugFormat("Validate({0},{1},{2})", validationContext, contextParams, errors);

            List<CustomFieldView> fields = validationContext as List<CustomFieldView>;

            if (fields == null) throw new InvalidCastException("Validated object is not of List<CustomFieldView> type");

            for (int i = 0; i < fields.Count; i++)
            {
                CustomFieldView field = fields[i];

                string fieldName = null;

                // This reads field.Field.Label before the null check on Field below, so a field
                // with no ValidationContxt and a null Field throws a NullReferenceException here
                // rather than the ArgumentOutOfRangeException.
                if (string.IsNullOrEmpty(field.ValidationContxt))
                {
                    fieldName = field.Field.Label;
                }
                else
                {
                    fieldName = field.ValidationContxt;
                }
                
                object[] args = new object[] { fieldName };

                if (field.Field == null || field.Value == null) throw new ArgumentOutOfRangeException("CustomFieldView not properly configured");

                // we will first test for required fields
                if (ViewType == EltatraViewType.Public)
                {
                    if (field.Field.PublicStyle == CustomFieldDataStyleType.Required && field.ValueIsNullOrEmpty)
                    {
                        // The key is IdPrefix plus a suffix, e.g. IdPrefix "field" gives
                        // "field.required", with the field name as the message argument.
                        errors.AddError(GetMemberName(i), new ErrorMessage(IdPrefix + ".required", args));

                        // no need to test for format
                        continue;
                    }
                }
                else if (ViewType == EltatraViewType.Agency)
                {
                    if (field.Field.ManagementStyle == CustomFieldDataStyleType.Required && field.ValueIsNullOrEmpty)
                    {
                        errors.AddError(GetMemberName(i), new ErrorMessage(IdPrefix + ".required", args));

                        // no need to test for format
                        continue;
                    }
                }

                // we will test for the format only if a value is supplied
                // the type is not required and we do not want to impose different
                // validation rules for Char/Text values
                if (!field.ValueIsNullOrEmpty)
                {
                    switch (field.Field.Type)
                    {
                        case CustomFieldDataType.Boolean:
                            if (field.Value.FieldValue.Value != "Y" && field.Value.FieldValue.Value != "N")
                            {
                                errors.AddError(GetMemberName(i), new ErrorMessage(IdPrefix + ".bool", args));

                                // no need to test for format
                                continue;
                            }
                            break;
                        case CustomFieldDataType.Date:
                            // TryParse uses the current culture, so which strings are accepted
                            // depends on the server's culture.
                            DateTime date = DateTime.MinValue;
                            if (!DateTime.TryParse(field.Value.FieldValue.Value, out date))
                            {
                                errors.AddError(GetMemberName(i), new ErrorMessage(IdPrefix + ".date", args));

                                // no need to test for format
                                continue;
                            }
                            else
                            {
                                // Transform value into standard sortable date format
                                field.Value.FieldValue.Value = date.ToString("yyyy-MM-dd");
                            }
                            break;
                        case CustomFieldDataType.Numeric:
                            // Only checks that the value parses; the number is not kept.
                            decimal outnum = -1.0M;
                            if (!decimal.TryParse(field.Value.FieldValue.Value, out outnum))
                            {
                                errors.AddError(GetMemberName(i), new ErrorMessage(IdPrefix + ".number", args));

                                // no need to test for format
                                continue;
                            }
                            break;
                    }

                    // Only expressions starting with "^" are applied; any other expression is
                    // ignored.
                    if (!string.IsNullOrEmpty(field.Field.FormatExpression) && field.Field.FormatExpression.StartsWith("^"))
                    {
                        // Matching ignores case and culture, so a pattern of "[A-Z]" also accepts
                        // lower case letters.
                        Regex x = new Regex(field.Field.FormatExpression, RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.CultureInvariant);

                        if (!x.IsMatch(field.Value.FieldValue.Value))
                        {
                            errors.AddError(GetMemberName(i), new ErrorMessage(IdPrefix + ".format", args));
                        }
                        else
                        {

                        }
                    }
                    else
                    {
                        // field may not have a formatexpression - we will treat it as a wildcard
                    }
                }
                else
                {
                    // a formerly required field that has been erased won't hit the 
                    // regular expression since it may have a 0 length
                    // and the expression is supposed to be matched all the way
                }
            }

            return errors.IsEmpty;
        }

        /// <summary>
        /// Must match the CustomFields property name used by the form so that errors bind to the
        /// right input.
        /// </summary>
        private string GetMemberName(int i)
        {
            return string.Format("CustomFields[{0}]", i);
        }

    }
}
