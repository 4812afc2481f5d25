using System;
using System.Web.Mvc;
using Eltatra.Models;
using Eltatra.Utility;

namespace Eltatra.Binders
{
    /// <summary>
    /// Binds a facility contact person, declared abstract, as the agency or the facility copy by the current user.
    /// </summary>
    public class FacilityContactBinder : DefaultModelBinder
    {
        protected override object CreateModel(ControllerContext controllerContext, ModelBindingContext bindingContext, Type modelType)
        {
            if (modelType.IsInterface || modelType.IsAbstract)
            {
                if (SessionUtility.CurrentUser.IsAgencyUser())
                {
                    modelType = typeof(AgencyFacilityContact);
                }
                else
                {
                    modelType = typeof(PublicFacilityContactModel);
                }
            }
            return base.CreateModel(controllerContext, bindingContext, modelType);
        }
    }
}
