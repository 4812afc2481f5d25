/*
 * Replaces the declared comment type with the concrete class named in the request's CommentType
 * field. DefaultModelBinder then creates and fills an instance of that class.
 */
#region

using System;
using System.Web.Mvc;

#endregion

namespace Eltatra.Binders {
    public class CommentBinder : DefaultModelBinder {
        protected override object CreateModel(ControllerContext controllerContext, ModelBindingContext bindingContext, Type modelType) {
            var commentType = controllerContext.HttpContext.Request.Params["CommentType"];
            // With throwOnError true, a name that cannot be resolved throws instead of returning
            // null.
            var requestedType = Type.GetType(commentType, true);
            // Only a concrete class that can be assigned to the declared parameter type gets past
            // this check.
            if (!modelType.IsAssignableFrom(requestedType) || requestedType.IsInterface || requestedType.IsAbstract) {
                throw new InvalidOperationException("Cannot bind type of Comment");
            }
            modelType = requestedType;
            return base.CreateModel(controllerContext, bindingContext, modelType);
        }
    }
}
