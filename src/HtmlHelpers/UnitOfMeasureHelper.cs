#region

using System;
using System.Linq;
using System.Text;
using System.Web.Mvc;

using Eltatra.Models;
using Eltatra.Utility;

#endregion

namespace Eltatra.HtmlHelpers
{
    public static class UnitOfMeasureHelper
    {
        /// <summary>
        /// Returns the UOM value of the given UOM Code.
        /// This will check data source to resolve UOM Value
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="html"></param>
        /// <param name="value"></param>
        /// <param name="uomCode"></param>
        /// <returns></returns>
        public static string UnitOfMeasure<T>(this HtmlHelper html, string value, String uomCode) where T: EpaBaseObject
        {
            StringBuilder htmlString = new StringBuilder();
            // A null or empty value gives an empty string, even when a unit code is set.
            if (!string.IsNullOrEmpty(value))
            {
                htmlString.Append(value);
                // The trailing space stays when there is no unit code: "12" gives "12 ".
                htmlString.Append(" ");

                if (!string.IsNullOrEmpty(uomCode))
                {
                    // The unit text comes from the T lookup by code, upper-cased: "12" with a unit
                    // "tons" gives "12 TONS".
                    htmlString.Append(LookupUtility.Get<T>(uomCode).Value.ToUpper());
                }
            }
            return htmlString.ToString();
        }

        /// <summary>
        /// Returns the HTML of the value+label
        /// </summary>
        /// <param name="html"></param>
        /// <param name="value"></param>
        /// <param name="label"></param>
        /// <returns></returns>
        public static string ValueLabel(this HtmlHelper html, Object value, string label)
        {
            StringBuilder htmlString = new StringBuilder();
            // A value whose ToString is empty is treated as missing.
            if (value != null && !string.IsNullOrEmpty(value.ToString()))
            {
                htmlString.Append(value.ToString());
                htmlString.Append(" ");

                if (!string.IsNullOrEmpty(label))
                {
                    // For example, 5 with label "lbs" gives "5 LBS".
                    htmlString.Append(label.ToUpper());
                }
            }
            return htmlString.ToString();
        }
    }
}
