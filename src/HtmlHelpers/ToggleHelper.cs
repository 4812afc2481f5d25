/*
 * Renders previous and next links for a ToggleInfo as one HTML string, showing each link only when
 * the ToggleInfo allows it. The short overload supplies the default texts "Previous" and "Next"
 * and the ids previousButton and nextButton. The extern alias chooses which referenced assembly
 * supplies TagBuilder.
 */
extern alias webpages;
using System.Web;
using System.Web.Mvc;
using System.Web.Routing;
using Eltatra.Utility;
using Eltatra.ViewModels;
using TagBuilder = webpages::System.Web.Mvc.TagBuilder;


namespace Eltatra.HtmlHelpers
{
    public static class ToggleHelper
    {
        /// <summary>
        /// Get previous/next toggle links with the default texts
        /// </summary>
        public static string TogglerControl(this HtmlHelper html, ToggleInfo toggle)
        {
            return html.TogglerControl(toggle, "Previous", new { id = "previousButton" }, "Next", new { id = "nextButton" });
        }

        /// <summary>
        /// Get previous/next toggle links
        /// </summary>
        public static string TogglerControl(this HtmlHelper html, ToggleInfo toggle, string backButtonText, object backButtonHtmlAttributes, string nextButtonText, object nextButtonHtmlAttributes)
        {

            // A null ToggleInfo renders an empty string, so views can call this without checking
            // first.
            if(toggle != null)
            {
                var urlHelper = new UrlHelper(html.ViewContext.RequestContext);

                var backButton = new TagBuilder("a");
                // InnerHtml is set as given, without HTML encoding, so button texts may contain
                // markup.
                backButton.InnerHtml = backButtonText;
                backButton.Attributes.Add("href", toggle.GetPreviousUrl());
                // MergeAttributes keeps existing entries by default, so an href in the caller's
                // attributes does not replace the toggle URL, while ids and other keys are still
                // added.
                backButton.MergeAttributes(new RouteValueDictionary(backButtonHtmlAttributes));

                var nextButton = new TagBuilder("a");
                nextButton.InnerHtml = nextButtonText;
                nextButton.Attributes.Add("href", toggle.GetNextUrl());
                nextButton.MergeAttributes(new RouteValueDictionary(nextButtonHtmlAttributes));

                // Both links are always built, and a hidden one is dropped here; with only
                // ShowNextButton true, the output is just the next anchor.
                return string.Format("{0}{1}", toggle.ShowPrevButton() ? backButton.ToString() : "", toggle.ShowNextButton() ? nextButton.ToString() : "");
            }
            else
                return string.Empty;

        }
    }
}
