using System.Web.Mvc;
using log4net;

namespace Eltatra.Filter
{
    /// <summary>
    /// Global filter that logs every exception an action throws; it leaves the handling to others.
    /// </summary>
    public class ExceptionLoggingFilter : IExceptionFilter
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(ExceptionLoggingFilter));

        public void OnException(ExceptionContext filterContext)
        {
            Log.Error(string.Format("Unhandled exception on {0}", filterContext.HttpContext.Request.RawUrl), filterContext.Exception);
        }
    }
}
