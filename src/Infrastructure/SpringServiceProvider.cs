#region

using System;
using System.Collections.Generic;
using System.Linq;
using log4net;
using Spring.Context;
using Spring.Context.Support;
using Eltatra.Utility;

#endregion

namespace Eltatra.Infrastructure
{
    /// <summary>
    /// Provides methods to make it easier to get access to spring.
    /// Started building this so that I could replace the Spring service delegation 
    /// used by MVC by default, but instead of doing a surgical replacement I realized
    /// it was easier to instead simply provide a class that was more convenient to use
    /// </summary>
    public static class SpringServiceProvider
    {
        private static readonly ILog _log;
        private static readonly IApplicationContext context;
        /// <summary>
        /// Runs once, on first use of any member. If it throws, every later access to the class
        /// throws a TypeInitializationException.
        /// </summary>
        static SpringServiceProvider()
        {
            _log = LogManager.GetLogger(typeof (SpringServiceProvider));
            context = ContextRegistry.GetContext();

			_log.InfoFormat("Context Loaded On: {0} Objects: {1}", context.StartupDate, context.ObjectDefinitionCount);

            //The call to initialize lookups is loading hard coded value as well as priming the lookups

			_log.Info("Initializing lookups....");

            // Runs only after the context is assigned, so lookups start with Spring already
            // loaded.
            LookupUtility.Init();

			_log.Info("Done initializing lookups");
        }

        /// <summary>
        /// Returns an instance of the spring service by the given Type
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <returns></returns>
        public static T GetService<T>()
        {
            // Resolves every object of type T and returns the first, or default(T) when there are
            // none.
            return GetServices<T>().FirstOrDefault();
        }

        /// <summary>
        /// Gets a registered service by name
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="name"></param>
        /// <returns></returns>
        public static T GetService<T>(string name)
        {
            // The cast throws if the named object is not a T.
            var obj = (T)context.GetObject(name);
            _log.DebugFormat("Service: {0} from Context: {1}, Object: {2}", name, context.StartupDate, obj);
            return obj;
        }

        /// <summary>
        /// Returns multiple instances of various service objects by the given type
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <returns></returns>
        public static IEnumerable<T> GetServices<T>()
        {

            var lst = new List<T>();

            // Results follow the order of Spring's name list for the type.
            foreach (string serviceName in context.GetObjectNamesForType(typeof (T)))
            {
                _log.DebugFormat("Service Type: {0} from Context: {1}",typeof(T).Name, context.StartupDate);
                lst.Add(GetService<T>(serviceName));
            }

            return lst;
        }
    }
}
