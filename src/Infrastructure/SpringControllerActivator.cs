/*
 * Supplies MVC controllers from Spring by using the route's controller value as the Spring object
 * name; the controllerType that MVC resolved is only logged. For the URL "/", the default route
 * gives "Public", so Spring must define an IController object named "Public".
 */
#region

using System;
using System.Web.Mvc;
using System.Web.Routing;
using log4net;

#endregion

namespace Eltatra.Infrastructure
{
    /// <summary>
    /// Creates spring based controllers given the MVC controller request
    /// defined in the IoC instead
    /// </summary>
    public class SpringControllerActivator : IControllerActivator
    {
        private static readonly ILog _log = LogManager.GetLogger(typeof(SpringControllerActivator));
        public IController Create(RequestContext requestContext, Type controllerType)
        {
            _log.DebugFormat("Create({0},{1})", requestContext, controllerType);
            var controller = Convert.ToString(requestContext.RouteData.Values["controller"]);
            _log.DebugFormat("Controller:{0} Type:{1}", controller, controllerType);
            IController thisController =  SpringServiceProvider.GetService<IController>(controller);

            _log.DebugFormat("Controller Instance:{0}", thisController);
            return thisController;


        }
    }
}
