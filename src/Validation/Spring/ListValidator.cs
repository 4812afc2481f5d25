using System;
using System.Collections;
using System.Collections.Generic;
using System.Web;
using Spring.Core;
using Spring.Expressions;
using Spring.Validation;
using Eltatra.Utility;

namespace Eltatra.Validation.Spring
{
    /// <summary>
    /// Validator that will check a list of objects and will produce an error by list item.
    /// This validator will validate all rules associated with the list items, and add errors using the supplied ProviderFormat.
    /// If you need to validate the collection as a whole, this is the validator you want to add to your validation group.
    /// Typically, the Validator will have a 'String.Empty' rule in addition to any item rules.
    /// For example:
    /// <validator test="Controls" type="Eltatra.Validation.Spring.ListValidator">
    ///     <property name="ProviderFormat" value="Controls[{0}]"/>
    ///     <property name="Validator">
    ///         <object type="Spring.Validation.ValidatorGroup, Spring.Core">
    ///             <property name="Validators">
    ///                 <list>
    ///                     <object type="Spring.Validation.RequiredValidator, Spring.Core">
    ///                         <property name="Expression" value="Controls"/>
    ///                     </object>
    ///                     <object type="Spring.Validation.RequiredValidator, Spring.Core">
    ///                         <property name="Expression" value="ControlTypeCode"/>
    ///                     </object>
    ///                     <object type="Spring.Validation.RequiredValidator, Spring.Core">
    ///                         <property name="Expression" value="EquipmentType"/>
    ///                     </object>
    ///                 </list>
    ///             </property>
    ///         </object>
    ///     </property>
    ///     <property name="When" value="ValidationType == Models.ValidationType.Submit"/>
    /// </validator>
    /// </summary>
    public class ListValidator : BaseSimpleValidator
    {
        /// <summary>
        /// Assigned by every constructor, so the logger is named after whichever type was built
        /// last.
        /// </summary>
        internal static log4net.ILog Log;

        private string providerFormat;
        public string ProviderFormat
        {
            get { return providerFormat; }
            set { providerFormat = value; }
        }

        private IValidator validator;
        public IValidator Validator
        {
            get { return validator; }
            set { validator = value; }
        }

        private IDictionary<string, object> contxtParams;
        public IDictionary<string, object> ContextParams
        {
            get { return contxtParams; }
            set { contxtParams = value; }
        }

        public ListValidator()
            : base()
        {
            Log = log4net.LogManager.GetLogger(GetType());
        }

        public override string ToString()
        {
            return ReflectionUtility.GetPublicPropertiesString(this);
        }

        /// <summary>
        /// Validates each item of the list picked by Test against Validator and files each item's
        /// errors under ProviderFormat with the item's zero-based position. Returns true only when
        /// the shared errors collection is empty, so errors already present before the call also
        /// make it false.
        /// </summary>
        public override bool Validate(object validationContext, IDictionary contextParams, IValidationErrors errors)
        {
            Log.DebugFormat("Validate({0},{1},{2})", validationContext, contextParams, errors);

            // Items are validated with a dictionary in place of a null contextParams, so item
            // rules can read the entry set below.
            if (contextParams == null)
            {
                contextParams = new Dictionary<object, object>();
            }

            // Checked before any work, so a misconfigured validator fails even when When is false.
            if (this.Validator == null) throw new ArgumentNullException("Validator");

            Type contxtType = validationContext.GetType();

            // Exposes the parent to item rules under its base type's name, e.g. a context whose
            // base type is ItemViewBase is stored as "Current.ItemViewBase".
            contextParams[string.Format("Current.{0}", contxtType.BaseType.Name)] = validationContext;

            Log.DebugFormat("Validating: {0}", validationContext);

            if (EvaluateWhen(validationContext, contextParams))
            {
                object list = EvaluateTest(validationContext, contextParams);

                IEnumerable enumerable = list as IEnumerable;

                // The Test expression must yield an IEnumerable; a null or non-enumerable result
                // throws here.
                IEnumerator enumerator = enumerable.GetEnumerator();

                int i = 0;

                while (enumerator.MoveNext())
                {
                    object item = enumerator.Current;

                    Log.DebugFormat("Validating: {0}", item);

                    // A fresh collection per item, so only this item's providers get this item's
                    // prefix.
                    IValidationErrors verrs = new ValidationErrors();

                    if (!Validator.Validate(item, contextParams, verrs))
                    {
                        // With ProviderFormat "Controls[{0}]" and i = 2 the prefix is
                        // "Controls[2]", and provider "ControlTypeCode" becomes
                        // "Controls[2]ControlTypeCode".
                        string prefix = string.Format(ProviderFormat, i);

                        Log.DebugFormat("List Provider: {0}", prefix);

                        foreach (string provider in verrs.Providers)
                        {
                            string boundProvider = "";

                            // Purpose: if provider starts with a '~', we simply strip it and relay exception to form.
                            // Motivation: form bound validator
                            if (provider.IndexOf("~") == 0)
                            {
                                boundProvider = provider.Substring(1);
                            }
                            else
                            {
                                boundProvider = prefix + provider;
                            }

                            Log.DebugFormat("List Item Provider: {0}", boundProvider);

                            foreach (ErrorMessage error in verrs.GetErrors(provider))
                            {
                                Log.DebugFormat("Error: {0}", error);
                                errors.AddError(boundProvider, error);
                            }
                        }
                    }

                    // Counts every item, valid or not, so the index always matches the item's
                    // position in the list.
                    i++;
                }
            }

            return errors.IsEmpty;
        }

        /// <summary>
        /// Errors gathered here are discarded; only the pass or fail result is returned.
        /// </summary>
        protected override bool Validate(object objectToValidate)
        {
            return this.Validate(objectToValidate, null, new ValidationErrors());
        }
    }
}
