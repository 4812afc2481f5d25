/*
 * Replaces the declared identifier type with the concrete class named in the request's
 * IdentifierType field. DefaultModelBinder then creates and fills an instance of that class.
 */
#region

using System;
using System.Web.Mvc;

#endregion

namespace Eltatra.Binders {
    public class IdentifierBinder : DefaultModelBinder {
        protected override object CreateModel(ControllerContext controllerContext, ModelBindingContext bindingContext, Type modelType) {
            var identifierType = controllerContext.HttpContext.Request.Params["IdentifierType"];
            // With throwOnError true, a name that cannot be resolved throws instead of returning
            // null.
            var requestedType = Type.GetType(identifierType, true);
            // Only a concrete class that can be assigned to the declared parameter type gets past
            // this check.
            if (!modelType.IsAssignableFrom(requestedType) || requestedType.IsInterface || requestedType.IsAbstract) {
                throw new InvalidOperationException("Cannot bind type of Identifier");
            }
            modelType = requestedType;
            return base.CreateModel(controllerContext, bindingContext, modelType);
        }
    }
}
