/*
 * Wraps MVC's existing dependency resolver so that a request for IControllerActivator gets a
 * SpringControllerActivator, letting Spring supply controllers. Every other single or multiple
 * service lookup passes straight to the wrapped resolver. Each call and its result are written to
 * the debug log.
 */
#region

using System;
using System.Collections.Generic;
using System.Web.Mvc;
using log4net;

#endregion

namespace Eltatra.Infrastructure
{
    /// <summary>
    /// Understands how to resolve services used by Eltatra framework
    /// by delegating to other resolvers in if it doesn't understand the
    /// service being requested
    /// </summary>
    public class CustomServiceResolver : IDependencyResolver
    {
        private readonly IDependencyResolver _resolver;
        private readonly SpringControllerActivator _controllerActicator;
        private readonly ILog _log = LogManager.GetLogger(typeof(SpringServiceProvider));

        public CustomServiceResolver(IDependencyResolver defaultResolver)
        {
            _resolver = defaultResolver;
            // One activator is created per resolver and handed out on every IControllerActivator
            // request.
            _controllerActicator = new SpringControllerActivator();
        }

        public object GetService(Type serviceType)
        {
            _log.DebugFormat("GetService({0})", serviceType);

            object result = null;
            if (serviceType == typeof (IControllerActivator))
            {
                result = _controllerActicator;
            }
            else
            {
                result = _resolver.GetService(serviceType);
            }

            _log.DebugFormat("Result: {0}", result);
            return result;
        }

        public IEnumerable<object> GetServices(Type serviceType)
        {
            _log.DebugFormat("GetServices({0})", serviceType);
            // GetServices is not intercepted, so the Spring activator is returned only through
            // GetService.
            IEnumerable<object> result = _resolver.GetServices(serviceType);
            _log.DebugFormat("Result: {0}", result);
            return result;
        }
    }
}
