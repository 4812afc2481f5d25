/*
 * Serves help content for pages and their fields as JSON, and lets agency admins edit that
 * content. Help turns a controller and action into a page context path, then either gets or
 * creates that page's entry or creates a default field under it. The admin screen lists pages by
 * title, and its POST saves page help and field help in one request.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;

using Eltatra.Models;
using Eltatra.ViewModels;
using Eltatra.Utility;
using Eltatra.Validation.Attribute;
using Eltatra.Service;

namespace Eltatra.Controllers
{
    [HandleError]
    public class PageController : BaseController
    {
        public override void Init()
        {
            base.Init();
        }

        /// <summary>
        /// Answers GET requests with help data for the calling page. ctrl is required. When act is
        /// given, it is combined with ctrl through GetPageContext. When key is given, the request
        /// is for one field on that page rather than the page itself.
        /// </summary>
        [HttpGet]
        public JsonResult Help(string ctrl, string act, string key = null)
        {
            ArgumentValidationUtility.ThrowOnEmpty(ctrl, "ctrl");

            Log.DebugFormat("Help Referrer:{0} Ctrl:{1} Action:{2} Key:{3}", Request.UrlReferrer, ctrl, act, key);

            // We want to know where we are for context (ex: Agency/Home)
            string pageCtxt = (String.IsNullOrEmpty(act)) ? ctrl : GetPageContext(ctrl, act);
            // Page contexts are kept with a leading slash, so "Agency/Home" becomes "/Agency/Home"
            // before the lookup; a value that already starts with '/' is left unchanged.
            if (pageCtxt[0] != '/')
            {
                pageCtxt = pageCtxt.Insert(0, "/");
            }
            object pageInfo = null;
            // With no key, the page record is returned and is created on first request; with a
            // key, a default field entry for that page and key is returned.
            if (string.IsNullOrEmpty(key))
            {
                pageInfo = PageService.GetOrCreatePage(pageCtxt);
            }
            else
            {
                pageInfo = PageService.CreateDefaultField(pageCtxt, key);
            }

            return Json(pageInfo, JsonRequestBehavior.AllowGet);
        }

        [Authorize]
        [AppRoleValidation(AppUserRoleType.AgencyAdmin)]
        [HttpGet]
        public ActionResult ManageHelpContent()
        {
            // Pages are sorted by title so the dropdown reads alphabetically. Each item's value is
            // the page Id as a string, which the POST receives back as SelectedPage.
            var pages = PageService.PageData.GetAll().OrderBy(p => p.Title).ToList();
            List<SelectListItem> selectListItems = new List<SelectListItem>();
            foreach (var page in pages)
            {
                selectListItems.Add(new SelectListItem() { Text = page.Title, Value = page.Id.ToString() });
            }

            var vm = new ManageHelpContentViewModel { Pages = selectListItems };

            return View(vm);
        }

        [HttpPost]
        [Authorize]
        [AppRoleValidation(AppUserRoleType.AgencyAdmin)]
        public ActionResult ManageHelpContent(ManageHelpContentViewModel model)
        {
            try
            {
                // Page help is saved before field help. If either call throws, the catch returns a
                // JSON error message, and a page update already made stays in place.
                PageService.UpdatePageHelp(model.SelectedPage, model.PageHelpText);
                PageService.UpdateFieldHelp(model.SelectedField, model.FieldHelpText);
                return Json(new SimpleMessage("Help Content saved successfully."));
            }
            catch
            {
                return Json(new SimpleMessage("Error updating help content.", true));
            }
        }

        [HttpGet]
        [Authorize]
        public ActionResult GetAllPages()
        {
            return Json(PageService.PageData.GetAll(), JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// pageId must have a value, or reading Value throws; the page's fields are ordered by
        /// title before serialization.
        /// </summary>
        public JsonResult GetAllPageFields(int? pageId)
        {

            JsonResult result = new JsonResult();

            result.Data = PageService.GetPageFields(pageId.Value).OrderBy(x => x.Title);

            return Json(result, JsonRequestBehavior.AllowGet);
        }

        public JsonResult GetPage(int pageId)
        {

            JsonResult result = new JsonResult();

            result.Data = PageService.GetPage(pageId);

            return Json(result, JsonRequestBehavior.AllowGet);
        }
    }
}
