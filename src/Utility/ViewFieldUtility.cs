/*
 * Builds raw HTML attribute text for page fields whose visibility depends on whether the viewer is
 * agency or public. ViewForField writes a field key and, for a field hidden to that audience, a
 * hide class. TextForField goes through Parse, which also writes data attributes and appends a
 * help icon. The overloads without renderAsAgency take the audience from the current session user.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.Mvc;
using Eltatra.Models;

namespace Eltatra.Utility
{
	public static class ViewFieldUtility
	{

		public static string ViewForField(this HtmlHelper htmlHelper,
									Dictionary<string, PageFieldModel> fields,
									string fieldId) {
			return ViewFieldUtility.ViewForField(htmlHelper, fields, fieldId, SessionUtility.CurrentUser.IsAgencyUser());
		}

		public static string ViewForField(this HtmlHelper htmlHelper, 
									Dictionary<string, PageFieldModel> fields,
									string fieldId,
									bool renderAsAgency)
		{


			StringBuilder sb = new StringBuilder();
			sb.Append(" data-field-field-key=" + fieldId);

			if (fields != null && fields.ContainsKey(fieldId))
			{
				PageFieldModel fieldModel = fields[fieldId];

				// Only a field listed in fields can be hidden. An unknown fieldId or a null
				// dictionary yields the key attribute alone.
				if ( (renderAsAgency && fieldModel.AgencyStyle == CustomFieldDataStyleType.Hidden)
					|| (!renderAsAgency && fieldModel.PublicStyle == CustomFieldDataStyleType.Hidden)) {
					sb.Append(" class='hide' ");
				}
			}

			return sb.ToString();
		}

		public static string TextForField(this HtmlHelper htmlHelper, 
									Dictionary<string, PageFieldModel> fields,
									string fieldId)
		{
			return ViewFieldUtility.Parse(fields,
				fieldId, SessionUtility.CurrentUser.IsAgencyUser(),htmlHelper);
		}




		public static string TextForField(this HtmlHelper htmlHelper, Dictionary<string, PageFieldModel> fields,
									string fieldId, bool renderAsAgency)
		{
			return ViewFieldUtility.Parse(fields, fieldId, renderAsAgency,htmlHelper);
		}

		private static string Parse(Dictionary<string, PageFieldModel> fields, string fieldId, bool renderAsAgency, HtmlHelper htmlHelper)
		{
			StringBuilder sb = new StringBuilder();
			sb.AppendFormat(" id='{0}' ", fieldId);

			if (fields != null && fields.ContainsKey(fieldId))
			{
				PageFieldModel fieldModel = fields[fieldId];
				sb.AppendFormat(" data-field-page-id='{0}' ", fieldModel.PageId);
				sb.AppendFormat(" data-field-field-key='{0}' ", fieldModel.Key);
				sb.AppendFormat(" data-field-field-title='{0}' ", HttpUtility.HtmlEncode(fieldModel.Title));
				sb.AppendFormat(" data-field-field-help='{0}' ", HttpUtility.HtmlEncode(fieldModel.HelpText));

				if (renderAsAgency)
				{
					sb.AppendFormat(" data-field-field-style='{0}' ", fieldModel.AgencyStyle);
				}
				else
				{
					sb.AppendFormat(" data-field-field-style='{0}' ", fieldModel.PublicStyle);
				}
				// The class attribute is opened here and its quote is closed below, so the hide
				// class lands inside it, giving class='dynamicField hide '.
				sb.Append(" class='dynamicField");

				if ((renderAsAgency && fieldModel.AgencyStyle == CustomFieldDataStyleType.Hidden)
					|| (!renderAsAgency && fieldModel.PublicStyle == CustomFieldDataStyleType.Hidden))
				{
					sb.Append(" hide ");
				}

				sb.Append("' ");
			}
			else
			{
				sb.Append(" class='dynamicField' ");
			}
			// This text closes the element's opening tag and starts a help img tied to fieldId,
			// ending in a slash, so the view must supply the final '>'. For fieldId 'qty' not in
			// fields, the result is " id='qty'  class='dynamicField' ><img ... helpId='qty'
			// class='custom-field-help' /".
			sb.Append("><img src='" + UrlHelper.GenerateContentUrl("~/Content", htmlHelper.ViewContext.HttpContext)+ @"/Css/Img/help.png' helpId='" + fieldId + "' class='custom-field-help' /");
			return sb.ToString();
		}
	}
}
