/*
 * Answers a remote validation request with a JSON boolean for the submitted name.
 */
using System.Web.Mvc;

namespace Eltatra.Controllers.Validation
{
    [HandleError]
    public class UniqueEmailValidationController : BaseController
    {
        public override void Init()
        {
            base.Init();
        }

        public ActionResult Email(string name)
        {
            Log.Debug("Quering all name...");
            // Returns true for any non-empty name and false for null or empty.
            return Json(!string.IsNullOrEmpty(name));
        }

    }
}
