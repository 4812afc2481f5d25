/*
 * Serves the generic error page and the access-denied page, each rendering its default view.
 */
using System.Web.Mvc;

namespace Eltatra.Controllers
{
    public class ErrorsController : BaseController
    {
        public ActionResult Index()
        {
            return View();
        }

        public ActionResult AccessDenied()
        {
            return View();
        }
    }
}
