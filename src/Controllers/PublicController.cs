/*
 * Renders the public home page from the active news items returned by the injected HomeService.
 * Init throws if that service was never assigned.
 */
using System.Collections.Generic;
using System.Web.Mvc;
using Eltatra.Validation;
using Eltatra.Export;
using Eltatra.Models;
using Eltatra.Service;
using Eltatra.Validation.Attribute;

namespace Eltatra.Controllers
{
	[HandleError]
	public class PublicController : BaseController
	{
        #region Properties
        public PublicHomeService HomeService
        {
            get;
            set;
        }
        #endregion Properties

        #region Methods
        public override void Init()
        {
            base.Init();

            Eltatra.Utility.ArgumentValidationUtility.ThrowOnNull(HomeService, "HomeService");

        }
        public ActionResult Home()
        {
            // The list is passed straight to the view as its model without further filtering or
            // sorting.
            List<SimpleNewsItemModel> items = HomeService.NewsData.GetActiveList();

            return View(items);
        }
        #endregion Methods
    }
}
