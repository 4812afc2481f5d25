using System.Collections.Generic;
using System.Web.Mvc;
using log4net;
using Spring.Context;
using Spring.Validation;

namespace Eltatra.Validation.Spring
{
    /// <summary>
    /// Validates an object with the validator group whose object name is the object's type name (e.g. the
    /// group "ReleasePointDetailView" for a ReleasePointDetailView; else the name of its base types in turn).
    /// An object with no group has no rules. Message keys become text through the object "messageSource".
    /// </summary>
    public class ObjectValidator : IApplicationContextAware
    {
        internal static readonly ILog Log = LogManager.GetLogger(typeof(ObjectValidator));

        public IApplicationContext ApplicationContext { get; set; }

        /// <summary>
        /// Adds each error to the model state under its provider; true when the model state has no errors.
        /// </summary>
        public bool Validate(object subject, ModelStateDictionary modelState)
        {
            foreach (RuleError error in Validate(subject))
            {
                modelState.AddModelError(error.MessageProvider, error.Message);
            }
            return modelState.IsValid;
        }

        /// <summary>
        /// The errors of the object, with their text and provider.
        /// </summary>
        public List<RuleError> Validate(object subject)
        {
            List<RuleError> result = new List<RuleError>();
            ValidatorGroup group = FindGroup(subject);
            if (group == null)
            {
                Log.DebugFormat("No validator group for {0}", subject.GetType().Name);
                return result;
            }

            IValidationErrors errors = new ValidationErrors();
            group.Validate(subject, errors, true);

            IMessageSource messages = (IMessageSource)ApplicationContext.GetObject("messageSource");
            foreach (string provider in errors.Providers)
            {
                foreach (ErrorMessage error in errors.GetErrors(provider))
                {
                    result.Add(new RuleError(provider, error.GetMessage(messages)));
                }
            }
            Log.DebugFormat("Validate({0}): {1} error(s)", subject, result.Count);
            return result;
        }

        private ValidatorGroup FindGroup(object subject)
        {
            List<string> names = new List<string>(ApplicationContext.GetObjectNamesForType(typeof(ValidatorGroup)));
            for (System.Type type = subject.GetType(); type != null; type = type.BaseType)
            {
                string name = names.Find(n => string.Equals(n, type.Name, System.StringComparison.OrdinalIgnoreCase));
                if (name != null) return (ValidatorGroup)ApplicationContext.GetObject(name);
            }
            return null;
        }
    }
}
