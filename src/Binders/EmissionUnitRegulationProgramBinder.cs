/*
 * For an interface or abstract parameter type, builds AgencyEmissionUnitRegulationProgram for
 * agency users and PublicEmissionUnitRegulationProgram for everyone else, so DefaultModelBinder
 * has a concrete class to fill. Concrete types pass through unchanged.
 */
#region

using System;
using System.Web.Mvc;
using Eltatra.Models;
using Eltatra.Utility;

#endregion

namespace Eltatra.Binders {
    public class EmissionUnitRegulationProgramBinder : DefaultModelBinder {
        protected override object CreateModel(ControllerContext controllerContext, ModelBindingContext bindingContext, Type modelType) {
            if (modelType.IsInterface || modelType.IsAbstract) {
				if (SessionUtility.CurrentUser.IsAgencyUser()){
                    modelType = typeof(AgencyEmissionUnitRegulationProgram);}
				else{
                    modelType = typeof(PublicEmissionUnitRegulationProgram);}
            }			
			
            return base.CreateModel(controllerContext, bindingContext, modelType);
        }
    }
}
