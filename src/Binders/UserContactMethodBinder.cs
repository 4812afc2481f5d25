/*
 * Lets MVC model binding create a usable contact-method object when the declared target type is an
 * interface or abstract class, picking the agency or public variant by the current session user
 * before the default binder fills its properties.
 */
using System;
using System.Web.Mvc;
using Eltatra.Models;
using Eltatra.Utility;

namespace Eltatra.Binders
{
    public class UserContactMethodBinder : DefaultModelBinder
    {
        protected override object CreateModel(ControllerContext controllerContext, ModelBindingContext bindingContext, Type modelType)
        {
            // Concrete target types pass through unchanged; only types the default binder cannot
            // instantiate are swapped.
            if (modelType.IsInterface || modelType.IsAbstract)
            {
                if (SessionUtility.CurrentUser.IsAgencyUser())
                {
                    modelType = typeof(AgencyFacilityContactMethod);
                }
                else
                {
                    modelType = typeof(PublicFacilityContactMethod);
                }
            }

            return base.CreateModel(controllerContext, bindingContext, modelType);

        }
    }
}
