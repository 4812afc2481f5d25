#region

using System;
using System.Web.Mvc;
using System.Web.Script.Serialization;

#endregion

namespace Eltatra.HtmlHelpers
{
    /// <summary>
    /// Serializes any object to a JSON string, without a limit on the output length.
    /// </summary>
    public static class JsonHelperExtensions
    {
        private static JavaScriptSerializer _serializer = new JavaScriptSerializer();
        public static string ToJson(this Object o)
        {
            // Set on each call on the shared instance, so long output does not hit the
            // serializer's much smaller default limit.
            _serializer.MaxJsonLength = int.MaxValue;
            return _serializer.Serialize(o);
        }
    }
}
