/*
 * For an interface or abstract parameter type, builds AgencyControlDevicePollutant for agency
 * users and PublicControlDevicePollutant otherwise, so DefaultModelBinder has a concrete class to
 * fill. Concrete types pass through unchanged.
 */
#region

using System;
using System.Web.Mvc;
using Eltatra.Models;
using Eltatra.Utility;

#endregion

namespace Eltatra.Binders {
    public class ControlDevicePollutantBinder : DefaultModelBinder {
        protected override object CreateModel(ControllerContext controllerContext, ModelBindingContext bindingContext, Type modelType) {
            if (modelType.IsInterface || modelType.IsAbstract) {
				if (SessionUtility.CurrentUser.IsAgencyUser()){
                    modelType = typeof(AgencyControlDevicePollutant);}
				else{
                    modelType = typeof(PublicControlDevicePollutant);
				}
            }
            return base.CreateModel(controllerContext, bindingContext, modelType);
        }
    }
}
