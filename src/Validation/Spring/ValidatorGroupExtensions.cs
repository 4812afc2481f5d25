/*
 * Gives ValidatorGroup a Validate overload that builds its own context-parameter dictionary, so
 * callers need not supply one.
 */
using System.Collections.Generic;
using Spring.Validation;

namespace Eltatra.Validation.Spring
{
    public static class ValidatorGroupExtensions
    {
        public static bool Validate(this ValidatorGroup validatorGroup, object validationContext, IValidationErrors errors, bool hasContext)
        {
            // A new empty dictionary is built on every call, so nothing stored during one
            // validation carries into the next.
            Dictionary<string, object> contxtParams = (hasContext) ? new Dictionary<string, object>() : new Dictionary<string, object>();

            return validatorGroup.Validate(validationContext, contxtParams, errors);
        }
    }
}
