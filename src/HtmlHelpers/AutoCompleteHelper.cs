/*
 * Renders an autocomplete field as one HTML string made of two inputs: a visible text box that
 * carries the autocomplete settings as attributes, followed by a hidden input that holds the
 * submitted value. The three public overloads differ only in where the field name and starting
 * value come from. Every overload builds the text box attributes through SetAutoCompleteAttributes
 * and joins the two inputs with RenderMultipleControls.
 */
#region

using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Text;
using System.Web.Mvc;
using System.Web.Mvc.Html;
using System.Web.Routing;

#endregion

namespace Eltatra.HtmlHelpers
{
    public static class AutoCompleteHelper
    {
        public static MvcHtmlString Autocomplete(this HtmlHelper htmlHelper, string name, object value, bool selectOnly, string targetName, string type, int typeYear, int size, int minLength, object htmlAttributes)
        {
            // The text box name gets a ".AutoComplete" suffix, so the hidden field, not the
            // visible text, posts under the plain name. For example, with name "FacilityId" the
            // text box posts as "FacilityId.AutoComplete".
            var txtControl = htmlHelper.TextBox(name + ".AutoComplete", value, SetAutoCompleteAttributes(selectOnly, targetName, type, typeYear, size, minLength, htmlAttributes));
            // The hidden input's id is targetName, the same value written to
            // data-autocomplete-target on the text box, which is what ties the two inputs together
            // in the page.
            var hiddenControl = htmlHelper.Hidden(name, value, new { id = targetName });
            return RenderMultipleControls(txtControl, hiddenControl);
        }

        public static MvcHtmlString AutocompleteFor<TModel, TProperty>(this HtmlHelper<TModel> htmlHelper, Expression<Func<TModel, TProperty>> expression, bool selectOnly, string targetName, string type, int typeYear, int size, int minLength, object htmlAttributes)
        {
            // Builds the name from the expression text plus any template prefix, so m => m.Unit.Id
            // under prefix "Item" gives "Item.Unit.Id". The suffixed text box name then lines up
            // with the name HiddenFor produces.
            var fullName = htmlHelper.ViewContext.ViewData.TemplateInfo.GetFullHtmlFieldName(ExpressionHelper.GetExpressionText(expression));
            var modelMetadata = ModelMetadata.FromLambdaExpression(expression, htmlHelper.ViewData);
            // The text box starts with the property's current model value; the next overload takes
            // the value from the caller instead.
            var value = modelMetadata.Model;

            var txtControl = htmlHelper.TextBox(fullName + ".AutoComplete", value, SetAutoCompleteAttributes(selectOnly, targetName, type, typeYear, size, minLength, htmlAttributes));
            var hiddenControl = htmlHelper.HiddenFor(expression, new { id = targetName });
            return RenderMultipleControls(txtControl, hiddenControl);
        }

        public static MvcHtmlString AutocompleteFor<TModel, TProperty>(this HtmlHelper<TModel> htmlHelper, Expression<Func<TModel, TProperty>> expression, object value, bool selectOnly, string targetName, string type, int typeYear, int size, int minLength, object htmlAttributes)
        {
            var fullName = htmlHelper.ViewContext.ViewData.TemplateInfo.GetFullHtmlFieldName(ExpressionHelper.GetExpressionText(expression));
            var modelMetadata = ModelMetadata.FromLambdaExpression(expression, htmlHelper.ViewData);

            var txtControl = htmlHelper.TextBox(fullName + ".AutoComplete", value, SetAutoCompleteAttributes(selectOnly, targetName, type, typeYear, size, minLength, htmlAttributes));
            var hiddenControl = htmlHelper.HiddenFor(expression, new { id = targetName });
            return RenderMultipleControls(txtControl, hiddenControl);
        }

        /// <summary>
        /// Sets the correct attributes for the input field
        /// </summary>
        private static IDictionary<string, object> SetAutoCompleteAttributes(bool selectOnly, string targetName, string type, int typeYear, int size, int minLength, object htmlAttributes)
        {
            // Copies the anonymous object's properties into a dictionary so more keys can be
            // added. Add throws if htmlAttributes already supplies any of the keys added below.
            IDictionary<string, object> attributes = new RouteValueDictionary(htmlAttributes);
            var classAttr = attributes;
            // The indexer gives null for a missing key, so with no class given the result is "
            // autocomplete" with a leading space; class "wide" becomes "wide autocomplete".
            classAttr["class"] = classAttr["class"] + " autocomplete";
            attributes.Add("selectOnly", selectOnly);
            attributes.Add("data-autocomplete-target", targetName);
            attributes.Add("data-autocomplete-type", type);
            attributes.Add("data-autocomplete-type-year", typeYear);
            attributes.Add("data-autocomplete-size", size);
            attributes.Add("data-autocomplete-min-len", minLength);
            return attributes;
        }

        /// <summary>
        /// will render multiple controls, after appending html for each
        /// </summary>
        private static MvcHtmlString RenderMultipleControls(params MvcHtmlString[] controls)
        {
            var sb = new StringBuilder();

            // Controls are joined in argument order, so the text box comes before the hidden input
            // in the output.
            foreach (MvcHtmlString control in controls)
                sb.Append(control.ToString());

            return MvcHtmlString.Create(sb.ToString());

        }
    }
}
