/*
 * Sets up the MVC application at start-up and handles two per-request events. Application_Start
 * configures logging and installs CustomServiceResolver so that controllers come from Spring. It
 * then registers areas, global filters, routes and one model binder for each bound model type. On
 * each request, BeginRequest attaches a principal built from the current visit and, when HTTPS is
 * configured, adds an HSTS header or redirects plain HTTP to HTTPS. AuthenticateRequest later
 * replaces that principal when a forms authentication cookie is present.
 */
#region

using System;
using System.Linq;
using System.Security.Principal;
using System.Web;
using System.Web.Mvc;
using System.Web.Routing;
using log4net;
using Eltatra.Binders;
using Eltatra.Filter;
using Eltatra.Infrastructure;
using Eltatra.Models;
using Eltatra.Utility;

#endregion

namespace Eltatra
{

    public class MvcApplication : System.Web.HttpApplication
    {
        public static void RegisterGlobalFilters(GlobalFilterCollection filters)
        {
            //As a reminder ordering is very important for filters, so we declare generic first
            filters.Add(new GenericLoggingFilter());
            filters.Add(new ExceptionLoggingFilter());
        }

        public static void RegisterRoutes(RouteCollection routes)
        {
            // Requests for .axd handler resources are left to their handlers instead of being
            // routed to controllers.
            routes.IgnoreRoute("{resource}.axd/{*pathInfo}");

            // The constraint matches favicon.ico at any depth, such as "/images/favicon.ico", so
            // icon requests never reach a controller.
            routes.IgnoreRoute("{*favicon}", new {favicon = @"(.*/)?favicon.ico(/.*)?"});


            // Routes are tried in order and the first match wins. This literal route comes before
            // Default, so "Page/Help/Facility" binds "Facility" to ctrl rather than to id. It has
            // no name, so it cannot be picked by name when generating URLs.
            routes.MapRoute(
                null,
                "Page/Help/{ctrl}", // URL with parameters
                new {controller = "Page", action = "Help", ctrl = UrlParameter.Optional} // Parameter defaults
                );

            // MapRoute takes the following parameters, in order:
            // (1) Route name
            // (2) URL with parameters
            // (3) Parameter defaults
            routes.MapRoute(
                "Default", // Route name
                "{controller}/{action}/{id}", // URL with parameters
                new {controller = "Public", action = "Home", id = UrlParameter.Optional} // Parameter defaults
                );

            // Default already matches every URL of up to three segments, so this route only
            // handles four-segment URLs such as "Page/Help/Facility/Edit".
            routes.MapRoute(
                "Help", // Route name
                "{controller}/{action}/{ctrl}/{act}", // URL with parameters
                new
                    {
                        controller = "Page",
                        action = "Help",
                        ctrl = UrlParameter.Optional,
                        act = UrlParameter.Optional
                    } // Parameter defaults
                );

            // The earlier routes take the shorter URLs, so this route is reached only for five to
            // seven segments. For example, "Lookup/Get/t/q/y" fills type, query and year and
            // leaves size and facilityId empty.
            routes.MapRoute(
                "Lookup", // Route name
                "{controller}/{action}/{type}/{query}/{year}/{size}/{facilityId}", // URL with parameters
                new
                    {
                        controller = "Lookup",
                        action = "Get",
                        type = UrlParameter.Optional,
                        query = UrlParameter.Optional,
                        year = UrlParameter.Optional,
                        size = UrlParameter.Optional,
                        facilityId = UrlParameter.Optional
                    } // Parameter defaults
                );
        }

        // Needed to add for HSTS headers
        public override void Init()
        {
            // ASP.NET calls Init on every HttpApplication instance it creates, so the handler is
            // attached once per instance.
            BeginRequest += MvcApplication_BeginRequest;
            base.Init();
        }

        /// <summary>
        /// Converting Session Info to a GenericPrincipal
        /// when a forms authentication cookie is present.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void Application_AuthenticateRequest(Object sender, EventArgs e)
        {
            HttpCookie authCookie = Request.Cookies[System.Web.Security.FormsAuthentication.FormsCookieName];

            // Without the cookie, the principal set in BeginRequest is kept.
            if (authCookie != null)
            {
                var logger = LogManager.GetLogger("Global ASAX");
                EltatraVisit visit = AppUtility.GetVisit();
                logger.InfoFormat("MvcApplication_AuthenticateRequest. EltatraVist: {0}", visit.ToString());
                // GenericPrincipal uses the visit as its identity with no roles, so IsInRole
                // returns false for every role.
                Context.User = new GenericPrincipal(visit, null);
            }
        }

        // Setting up to enforce HTTPS, turn on by setting property app.base.url=https...
        private void MvcApplication_BeginRequest(object sender, EventArgs e)
        {
            var logger = LogManager.GetLogger("Global ASAX");
            EltatraVisit visit = AppUtility.GetVisit();
            logger.InfoFormat("MvcApplication_BeginRequest. EltatraVist: {0}", visit.ToString());
            // This runs for every request, with or without a cookie, and before
            // AuthenticateRequest in the pipeline, so each request starts with a visit-based
            // principal.
            HttpContext.Current.User = new GenericPrincipal(visit, null);

            // The deployment properties are read from Spring on each request. Any first call into
            // SpringServiceProvider also runs its static constructor, which loads the Spring
            // context and the lookups.
            IPropertyPlaceholder propertyConfigurer = SpringServiceProvider.GetService<IPropertyPlaceholder>("deploymentVars");

            // Redirect handling is skipped when app.disable.https.auto.redirect is "true" in any
            // letter case, or when app.base.url does not begin with "https". The else branch runs
            // only when neither condition holds.
            if ((!string.IsNullOrEmpty(propertyConfigurer.Get("app.disable.https.auto.redirect")) && propertyConfigurer.Get("app.disable.https.auto.redirect").ToLower() == "true") || !propertyConfigurer.Get("app.base.url").StartsWith("https"))
            {
                //Just Exit
            }
            else
            {

      
            string redirect;
            // Schemes other than http and https fall through with no header and no redirect.
            switch (Request.Url.Scheme)
            {
                case "https":
                    // HSTS with max-age=300 tells browsers to use HTTPS for this host for the next
                    // 300 seconds.
                    Response.AddHeader("Strict-Transport-Security", "max-age=300");
                    break;
                case "http":
                    redirect = "https://" + Request.Url.Host + Request.Url.PathAndQuery;
                    Response.Status = "301 Moved Permanently";
                    Response.AddHeader("Location", redirect);
                    // CompleteRequest skips the remaining pipeline events up to EndRequest, so no
                    // authentication step or controller runs for the redirected request.
                    CompleteRequest();
                    break;
            }

            }
        }


        protected void Application_Start()
        {

            //Configure Log4Net
            log4net.Config.XmlConfigurator.Configure();
            
            // Wraps whatever resolver MVC currently has, so services other than
            // IControllerActivator still come from it. log4net is configured just before this, so
            // the resolver's debug logging is active from the first lookup.
            DependencyResolver.SetResolver(new CustomServiceResolver(DependencyResolver.Current));

            // Areas are registered before the global routes, so area routes are tried first.
            AreaRegistration.RegisterAllAreas();

            RegisterGlobalFilters(GlobalFilters.Filters);

            RegisterRoutes(RouteTable.Routes);


            // Binders are looked up by exact model type, and adding the same type twice throws, so
            // each type may appear only once in this list.
            ModelBinders.Binders.Add(typeof (FacilityContactMethodModel), new UserContactMethodBinder());
            ModelBinders.Binders.Add(typeof (Identifier), new IdentifierBinder());
            ModelBinders.Binders.Add(typeof (UnitProcess), new UnitProcessBinder());
            ModelBinders.Binders.Add(typeof (EmissionUnit), new EmissionUnitBinder());
            ModelBinders.Binders.Add(typeof(ControlDevicePollutant), new ControlDevicePollutantBinder());
            ModelBinders.Binders.Add(typeof(ControlDeviceModel), new ControlDeviceBinder());
            ModelBinders.Binders.Add(typeof(ReleasePoint), new ReleasePointBinder());
            ModelBinders.Binders.Add(typeof(UnitProcessReleasePoint), new UnitProcessReleasePointBinder());
            ModelBinders.Binders.Add(typeof(UnitProcessRegulationProgram), new UnitProcessRegulationProgramBinder());
            ModelBinders.Binders.Add(typeof(FacilityModel), new FacilityBinder());
            ModelBinders.Binders.Add(typeof(EmissionUnitControlApproach), new EmissionUnitControlApproachBinder());
            ModelBinders.Binders.Add(typeof(EmissionUnitRegulationProgram), new EmissionUnitRegulationProgramBinder());
            ModelBinders.Binders.Add(typeof(ProcessEmission), new ProcessEmissionBinder());
            ModelBinders.Binders.Add(typeof(Emission), new EmissionBinder());
            ModelBinders.Binders.Add(typeof(EntityControlDevice), new EntityControlDeviceBinder());
            ModelBinders.Binders.Add(typeof(UnitProcessControlApproach), new UnitProcessControlApproachBinder());
            ModelBinders.Binders.Add(typeof(Comment), new CommentBinder());
            ModelBinders.Binders.Add(typeof(FacilityContactModel), new FacilityContactBinder());
            ModelBinders.Binders.Add(typeof(FacilityAddressModel), new FacilityAddressBinder());
        }
    }
}
