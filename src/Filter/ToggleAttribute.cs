using System.Web.Mvc;
using Eltatra.ViewModels;

namespace Eltatra.Filter
{
    /// <summary>
    /// Puts the ToggleInfo that BaseController.Toggle left in TempData on the item view the action
    /// shows, at the index given by the toggleIndex parameter, and keeps it for the next request. A page
    /// opened without toggleIndex, not stepped to, gets none.
    /// </summary>
    public class ToggleAttribute : ActionFilterAttribute
    {
        public override void OnActionExecuted(ActionExecutedContext filterContext)
        {
            var tempData = filterContext.Controller.TempData;
            var info = tempData["ToggleInfo"] as ToggleInfo;
            var view = filterContext.Controller.ViewData.Model as ItemViewBase;
            int index;
            if (info == null || view == null || !int.TryParse(filterContext.HttpContext.Request.QueryString["toggleIndex"], out index))
                return;

            if (index >= 0 && index < info.Records.Count)
                info.UpdateToggleInfo(index);

            view.ToggleInfo = info;
            tempData.Keep("ToggleInfo");
        }
    }
}
