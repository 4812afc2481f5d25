/*
 * Answers Ajax GET requests for lookup data as JSON. Emission calculation methods are read
 * straight from an NHibernate session. Name-based lookups by type, custom-query lookups and SCC
 * hierarchy lookups are handed to the lookup utility and page service. When a lookup's required
 * arguments are missing, no lookup runs and the ListView wrapper is returned without its list
 * being filled. Reload only posts a message and redirects to the public home page.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Mvc;
using NHibernate.Linq;
using Eltatra.EpaLookupStratgy;
using Eltatra.Infrastructure;
using Eltatra.Utility;
using Eltatra.Models;
using Eltatra.ViewModels;

namespace Eltatra.Controllers
{
    [HandleError]
    public class LookupController : BaseController
    {
        public override void Init()
        {
            base.Init();
        }

        #region Ajax Actions

        [HttpGet]
        public JsonResult GetEmissionCalculationMethods()
        {
            List<EpaEmissionCalculationMethod> results;


            // The session is opened for this call and disposed at the end of the block, so the
            // query is materialized with ToList inside it, before serialization.
            using (var session = SessionFactoryProvider.SessionFactory.OpenSession())
            {
                results = session.Query<EpaEmissionCalculationMethod>().Select(d => d).ToList();
            }

            return Json(results, JsonRequestBehavior.AllowGet);
        }

        [HttpGet]
        public JsonResult Get(string type, string query, int year, int size = 10)
        {
            var items = new ListView<SimpleLookupItem>();

            // With no type, the wrapper goes back without a lookup; query, size and year are
            // passed through unchanged to the lookup utility.
            if(!string.IsNullOrEmpty(type)){
                items.List = LookupUtility.GetLike(type, query, size, year);
                if(items.List == null || items.List.Count == 0) {
                    var lookup = EpaLookupFactory.GetInstance(type);
                    if(lookup != null) {
                        items.List = LookupUtility.GetLike(type, query, size, year);
                    } else {
                        items.List = LookupUtility.GetLike(type, query, size, year);
                    }
                }
            }

            return Json(items, JsonRequestBehavior.AllowGet);
        }

        [HttpGet]
        public JsonResult GetCustomQuery(string type, string query, int? year, int size = 10, int facilityId = 0, int reportId = 0)
        {
            var items = new ListView<SimpleLookupItem>();
            // Both type and query must be non-empty; size trims the service's result afterwards,
            // e.g. 25 matches with the default size of 10 return the first 10.
            if(!string.IsNullOrEmpty(type) && !string.IsNullOrEmpty(query))
            {
                items.List = PageService.GetSimpleLookupItemByCustomQuery(type, query, facilityId, reportId);
                items.List = items.List.Take(size).ToList();
            }

            return Json(items, JsonRequestBehavior.AllowGet);
        }

        [HttpGet]
        public JsonResult GetScc(string type, string levelOne, string levelTwo, string levelThree, int year = 0)
        {
            var items = new ListView<SimpleLookupItem>();
            // A year of 0, the default, becomes DateTime.Now.Year before the SCC levels are looked
            // up.
            if (year == 0) year = DateTime.Now.Year;
            if( ! string.IsNullOrEmpty(type) ){
                items.List = PageService.GetSimpleLookupItemForScc(type, levelOne, levelTwo, levelThree, year);
            }

            return Json(items, JsonRequestBehavior.AllowGet);
        }

        [Authorize]
        public ActionResult Reload()
        {
            try
            {
                // Only sets the global message; no lookup data is reloaded before redirecting to
                // the public home page.
                TempData["GlobalMessage"] = new SimpleMessage("Feature disabled. Edit Web.config to reload context.", false);
            }
            catch (Exception ex)
            {
                TempData["GlobalMessage"] = new SimpleMessage("Error while refreshing lookups: " + ExceptionUtility.GetDeepExceptionMessageOnly(ex), true);
            }

            return RedirectToAction("Home", "Public");
        }

        #endregion
    }
}
