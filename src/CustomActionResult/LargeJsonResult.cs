using System;
using System.Web;
using System.Web.Mvc;
using System.Web.Script.Serialization;

namespace Eltatra.CustomActionResult
{
	/// <summary>
	/// A JSON result for data larger than the serializer's default limit of 2,097,152 characters.
	/// </summary>
	public class LargeJsonResult : JsonResult
	{
		public LargeJsonResult()
		{
			MaxJsonLength = 2097152;
		}

		/// <summary>
		/// Largest JSON text, in characters, that may be written.
		/// </summary>
		public int MaxJsonLength { get; set; }

		public override void ExecuteResult(ControllerContext context)
		{
			if (context == null)
				throw new ArgumentNullException("context");
			if (JsonRequestBehavior == JsonRequestBehavior.DenyGet && string.Equals(context.HttpContext.Request.HttpMethod, "GET", StringComparison.OrdinalIgnoreCase))
				throw new InvalidOperationException("GET requests are not allowed for this JSON result; set JsonRequestBehavior to AllowGet.");

			HttpResponseBase response = context.HttpContext.Response;
			response.ContentType = string.IsNullOrEmpty(ContentType) ? "application/json" : ContentType;
			if (ContentEncoding != null)
				response.ContentEncoding = ContentEncoding;
			if (Data != null)
			{
				var serializer = new JavaScriptSerializer { MaxJsonLength = MaxJsonLength };
				response.Write(serializer.Serialize(Data));
			}
		}
	}
}
