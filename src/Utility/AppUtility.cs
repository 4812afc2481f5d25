using System;
using Windsor.Commons.Core;
using System.Security.Principal;
using System.Web.Security;
using System.Security.Cryptography;
using System.Web;
using System.Xml.Serialization;
using System.Reflection;
using Eltatra.Models;

namespace Eltatra.Utility
{
    public static class AppUtility
    {
        public static readonly string AppVersion = Assembly.GetExecutingAssembly().GetName().Version.ToString();


        /// <summary>
        /// Returns an empty EltatraVisit when the forms cookie is absent or has no value. Otherwise
        /// the visit is built from the decrypted ticket.
        /// </summary>
        public static EltatraVisit GetVisit()
        {
            EltatraVisit visit = new EltatraVisit();

            // Needs a current request. Outside one, Current is null and the next line throws
            // NullReferenceException.
            HttpContext context = HttpContext.Current;
            HttpCookie cookie = context.Request.Cookies[FormsAuthentication.FormsCookieName];
            if (cookie != null)
            {
                string encTicket = cookie.Value;
                if (!String.IsNullOrEmpty(encTicket))
                {
                    FormsAuthenticationTicket ticket = FormsAuthentication.Decrypt(encTicket);
                    visit = new EltatraVisit(ticket);
                }
            }

            return visit;
        }
    }
}
