// Replaces part of Spring.NET (Spring.Validation): validators, validator groups and the errors they
// collect.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Spring.Context;
using Spring.Expressions;
using Spring.Validation.Actions;

namespace Spring.Validation
{
    /// <summary>
    /// Validates an object and files its errors by provider (the name of the field they belong to).
    /// </summary>
    public interface IValidator
    {
        bool Validate(object validationContext, IValidationErrors errors);

        bool Validate(object validationContext, IDictionary contextParams, IValidationErrors errors);
    }

    /// <summary>
    /// Errors filed by provider, in the order they were added.
    /// </summary>
    public interface IValidationErrors
    {
        void AddError(string provider, ErrorMessage message);

        IList<ErrorMessage> GetErrors(string provider);

        IList<string> Providers { get; }

        bool IsEmpty { get; }
    }

    public class ValidationErrors : IValidationErrors
    {
        private readonly List<string> providers = new List<string>();
        private readonly Dictionary<string, List<ErrorMessage>> errors = new Dictionary<string, List<ErrorMessage>>();

        /// <summary>
        /// A null provider is filed as "".
        /// </summary>
        public void AddError(string provider, ErrorMessage message)
        {
            provider = provider ?? string.Empty;
            List<ErrorMessage> list;
            if (!errors.TryGetValue(provider, out list))
            {
                errors[provider] = list = new List<ErrorMessage>();
                providers.Add(provider);
            }
            list.Add(message);
        }

        public IList<ErrorMessage> GetErrors(string provider)
        {
            List<ErrorMessage> list;
            return errors.TryGetValue(provider ?? string.Empty, out list) ? list : new List<ErrorMessage>();
        }

        public IList<string> Providers
        {
            get { return providers; }
        }

        public bool IsEmpty
        {
            get { return providers.Count == 0; }
        }
    }

    /// <summary>
    /// A message key with its arguments; the text comes from a message source.
    /// </summary>
    public class ErrorMessage
    {
        public ErrorMessage(string id, params object[] parameters)
        {
            Id = id;
            Parameters = parameters ?? new object[0];
        }

        public string Id { get; private set; }

        public object[] Parameters { get; private set; }

        public string GetMessage(IMessageSource messageSource)
        {
            return messageSource.GetMessage(Id, Parameters);
        }

        public override string ToString()
        {
            return Id + (Parameters.Length == 0 ? "" : " [" + string.Join(", ", Parameters) + "]");
        }
    }

    /// <summary>
    /// A validator with a When condition (no condition means always) and actions (error messages) that run
    /// when it fails.
    /// </summary>
    public abstract class BaseValidator : IValidator
    {
        public IExpression When { get; set; }

        public IList<IValidationAction> Actions { get; set; } = new List<IValidationAction>();

        public bool Validate(object validationContext, IValidationErrors errors)
        {
            return Validate(validationContext, null, errors);
        }

        public abstract bool Validate(object validationContext, IDictionary contextParams, IValidationErrors errors);

        protected bool EvaluateWhen(object rootContext, IDictionary contextParams)
        {
            return When == null || Convert.ToBoolean(When.GetValue(rootContext, contextParams) ?? false);
        }

        protected void ProcessActions(bool isValid, object validationContext, IDictionary contextParams, IValidationErrors errors)
        {
            if (isValid) return;
            foreach (IValidationAction action in Actions) action.Execute(validationContext, contextParams, errors);
        }
    }

    /// <summary>
    /// A validator of one value: the Test expression evaluated on the context (no Test means the context).
    /// </summary>
    public abstract class BaseSimpleValidator : BaseValidator
    {
        public IExpression Test { get; set; }

        public override bool Validate(object validationContext, IDictionary contextParams, IValidationErrors errors)
        {
            if (!EvaluateWhen(validationContext, contextParams)) return true;
            bool valid = Validate(EvaluateTest(validationContext, contextParams));
            ProcessActions(valid, validationContext, contextParams, errors);
            return valid;
        }

        protected object EvaluateTest(object rootContext, IDictionary contextParams)
        {
            return Test == null ? rootContext : Test.GetValue(rootContext, contextParams);
        }

        protected abstract bool Validate(object objectToValidate);
    }

    /// <summary>
    /// Fails for null, blank text, an empty collection, DateTime.MinValue and a value type's default (0 for
    /// numbers, false).
    /// </summary>
    public class RequiredValidator : BaseSimpleValidator
    {
        protected override bool Validate(object objectToValidate)
        {
            if (objectToValidate == null) return false;
            if (objectToValidate is string text) return text.Trim().Length > 0;
            if (objectToValidate is ICollection collection) return collection.Count > 0;
            Type type = objectToValidate.GetType();
            return !type.IsValueType || !objectToValidate.Equals(Activator.CreateInstance(type));
        }
    }

    /// <summary>
    /// Fails when the value's text does not match Expression; a null value passes.
    /// </summary>
    public class RegularExpressionValidator : BaseSimpleValidator
    {
        public string Expression { get; set; }

        protected override bool Validate(object objectToValidate)
        {
            return objectToValidate == null || Regex.IsMatch(objectToValidate.ToString(), Expression);
        }
    }

    /// <summary>
    /// Fails when the Test expression is not true.
    /// </summary>
    public class ConditionValidator : BaseSimpleValidator
    {
        protected override bool Validate(object objectToValidate)
        {
            return Convert.ToBoolean(objectToValidate ?? false);
        }
    }

    /// <summary>
    /// Runs all its validators (when its When condition holds) and fails when any fails.
    /// </summary>
    public class ValidatorGroup : BaseValidator
    {
        public IList<IValidator> Validators { get; set; } = new List<IValidator>();

        public override bool Validate(object validationContext, IDictionary contextParams, IValidationErrors errors)
        {
            if (!EvaluateWhen(validationContext, contextParams)) return true;
            bool valid = true;
            foreach (IValidator validator in Validators) valid = validator.Validate(validationContext, contextParams, errors) && valid;
            ProcessActions(valid, validationContext, contextParams, errors);
            return valid;
        }
    }
}

namespace Spring.Validation.Actions
{
    /// <summary>
    /// What a validator does when it fails.
    /// </summary>
    public interface IValidationAction
    {
        void Execute(object validationContext, IDictionary contextParams, IValidationErrors errors);
    }

    /// <summary>
    /// Files an ErrorMessage with key Id under each of the Providers (under "" when none are given); its arguments are the Parameters
    /// expressions evaluated on the validated object.
    /// </summary>
    public class ErrorMessageAction : IValidationAction
    {
        public string Id { get; set; }

        public string[] Providers { get; set; } = new string[0];

        public IExpression[] Parameters { get; set; } = new IExpression[0];

        public void Execute(object validationContext, IDictionary contextParams, IValidationErrors errors)
        {
            object[] arguments = Parameters.Select(p => p.GetValue(validationContext, contextParams)).ToArray();
            foreach (string provider in Providers.Length == 0 ? new[] { "" } : Providers) errors.AddError(provider, new ErrorMessage(Id, arguments));
        }
    }
}
