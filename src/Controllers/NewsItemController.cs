/*
 * Serves the news item pages: listing, a JSON feed of all items, a detail view with history, and
 * admin create, edit and delete. Every action reads and writes through the injected NewsService,
 * whose NewsData member does the data access. Init throws if that service was never assigned, so
 * it must be set before Init runs. Manage and Delete require the AgencyAdmin role. A successful
 * save or delete puts a message in TempData and redirects to List, which shows it after the
 * redirect.
 */
using System.Data;
using System.Collections.Generic;
using System.Linq;
using System.Web.Mvc;
using Eltatra.Validation;
using Eltatra.Export;
using Eltatra.Models;
using Eltatra.Service;
using Eltatra.Validation.Attribute;
using Eltatra.ViewModels;

namespace Eltatra.Controllers
{
	[HandleError]
    public class NewsItemController : BaseController
    {
		#region Properties
        public PublicNewsItemService NewsService
		{
			get;
			set;
		}
		#endregion Properties

		#region Methods

		public override void Init()
		{
			base.Init();

			Eltatra.Utility.ArgumentValidationUtility.ThrowOnNull(NewsService, "NewsService");
		}

		[HttpGet]
		[Authorize]
		public ActionResult List()
		{
			return View();
		}

		[HttpGet]
		[Authorize]
		public JsonResult Get()
		{
			ListView<NewsItemModel> list = new ListView<NewsItemModel>();

			// Items are sorted newest StartDate first. AllowGet is needed because this GET action
			// returns JSON, which MVC otherwise refuses.
			list.List = NewsService.NewsData.GetAll().OrderByDescending(n => n.StartDate).ToList();

			return Json(list, JsonRequestBehavior.AllowGet);
		}


		public ActionResult View(int id)
		{
			Eltatra.Utility.ArgumentValidationUtility.ThrowOnDefault(id, "id");
            
			// TempData keeps the referring URL for the next request. It is null when the request
			// has no Referer header.
			TempData["ReturnUrl"] = HttpContext.Request.UrlReferrer;
            
            //Set up the News Item model (going to need the id, startdate, enddate, and HTML)
			NewsView v = new NewsView();
            // The history list and the item itself come from two separate NewsData calls with the
            // same id.
            v.HistoryNewsItems = NewsService.NewsData.GetActiveList(id);
            v.NewsItem = NewsService.NewsData.GetById(id);


            NewsItemController.Log.DebugFormat("Model: {0}", v);

			return View(v);
		}

		[Authorize]
		[AppRoleValidation(AppUserRoleType.AgencyAdmin)]
        public ActionResult Manage( int id= 0 )
        {
            NewsItemModel model = null;

            // The id defaults to 0, so a request without an id gets a blank model for creating an
            // item. Any positive id loads the existing item.
            if (id > 0)
            {
                model = NewsService.NewsData.GetById(id);
            }
            else
            {
                model = new NewsItemModel();
            }

            NewsItemController.Log.DebugFormat("Model: {0}", model);

		    return View(model);
        }
		[Authorize]
		[HttpPost]
		[AppRoleValidation(AppUserRoleType.AgencyAdmin)]
        public ActionResult Manage(NewsItemModel item)
        {
			// If validation fails, this default result re-renders the form instead of redirecting.
			ActionResult r = View();

            if (ModelState.IsValid)
            {
                // An item with a positive Id already exists and is updated. Id 0 or less goes
                // through SaveOrUpdate, which creates it.
                if (item.Id > 0)
                {
                    NewsService.NewsData.Update(item);
                }
                else
                {
                    NewsService.NewsData.SaveOrUpdate(item);
                }

                TempData["GlobalMessage"] = new SimpleMessage("The news item was successfully saved.");
                // The message is stored in TempData so it survives the redirect.
                r = RedirectToAction("List", "NewsItem", new { id = item.Id });
            }

			return r;
        }
		[Authorize]
		[HttpPost]
		[AppRoleValidation(AppUserRoleType.AgencyAdmin)]
        public ActionResult Delete(int id)
		{
		    NewsService.NewsData.Delete(id);
            TempData["GlobalMessage"] = new SimpleMessage("The news item was successfully deleted.");
			return RedirectToAction("List", "NewsItem");
		}
		#endregion Methods
    }
}
