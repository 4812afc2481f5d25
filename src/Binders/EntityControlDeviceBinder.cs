/*
 * Chooses a concrete control-device link class for an interface or abstract parameter from two
 * inputs: whether the user is an agency user, and which controller the route names. For example,
 * an agency user posting to EmissionUnit gets AgencyEmissionUnitControlDevice.
 */
#region

using System;
using System.Web.Mvc;
using Eltatra.Models;
using Eltatra.Utility;

#endregion

namespace Eltatra.Binders {
    public class EntityControlDeviceBinder : DefaultModelBinder {
        protected override object CreateModel(ControllerContext controllerContext, ModelBindingContext bindingContext, Type modelType) {
            // This value is read before the type check, so a route without a controller value
            // throws here even when modelType is concrete.
            var currentController = controllerContext.RouteData.Values["controller"].ToString();
            if (modelType.IsInterface || modelType.IsAbstract) {
				if (SessionUtility.CurrentUser.IsAgencyUser()){
					// The names are lower-cased before comparing, so case does not matter. Any
					// controller other than emissionunit or unitprocess stops binding.
					if(currentController.ToLower() == "emissionunit"){
						modelType = typeof(AgencyEmissionUnitControlDevice);}
					else if(currentController.ToLower() == "unitprocess"){
						modelType = typeof(AgencyUnitProcessControlDevice);}
					else{
						throw new InvalidOperationException("Cannot bind type of EntityControlDevice");}
				}
				else{
					if(currentController.ToLower() == "emissionunit"){
						modelType = typeof(PublicEmissionUnitControlDevice);}
					else if(currentController.ToLower() == "unitprocess"){
						modelType = typeof(PublicUnitProcessControlDevice);}
					else{
						throw new InvalidOperationException("Cannot bind type of EntityControlDevice");}		
				}
            }
			
            return base.CreateModel(controllerContext, bindingContext, modelType);
        }
    }
}
