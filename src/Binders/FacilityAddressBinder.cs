using System;
using System.Web.Mvc;
using Eltatra.Models;
using Eltatra.Utility;

namespace Eltatra.Binders
{
    /// <summary>
    /// Binds a facility's site or mail address (by the field name) as the agency or the facility copy by the current user.
    /// </summary>
    public class FacilityAddressBinder : DefaultModelBinder
    {
        protected override object CreateModel(ControllerContext controllerContext, ModelBindingContext bindingContext, Type modelType)
        {
            bool mail = bindingContext.ModelName.EndsWith("MailAddress");
            if (SessionUtility.CurrentUser.IsAgencyUser())
            {
                modelType = mail ? typeof(AgencyFacilityMailAddress) : typeof(AgencyFacilitySiteAddress);
            }
            else
            {
                modelType = mail ? typeof(PublicFacilityMailAddressModel) : typeof(PublicFacilitySiteAddressModel);
            }
            return base.CreateModel(controllerContext, bindingContext, modelType);
        }
    }
}
