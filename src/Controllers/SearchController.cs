/*
 * Renders the quick-find search page, for signed-in users only.
 */
using System.Web.Mvc;

namespace Eltatra.Controllers
{
    public class SearchController : BaseController
    {
        [Authorize]
        [HttpGet]
        public ActionResult QuickFind()
        {
            return View();
        }
    }
}
