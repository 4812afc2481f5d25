namespace Eltatra.Models
{
    /// <summary>
    /// A field of a page: its help text and how it shows to public and agency users.
    /// </summary>
    public class PageFieldModel : BaseIdentityModel
    {
        public virtual int PageId { get; set; }

        /// <summary>
        /// HTML id of the field on the page.
        /// </summary>
        public virtual string Key { get; set; }
        public virtual string Title { get; set; }
        public virtual string Description { get; set; }
        public virtual string HelpText { get; set; }
        public virtual CustomFieldDataStyleType PublicStyle { get; set; }
        public virtual CustomFieldDataStyleType AgencyStyle { get; set; }
        public virtual int Index { get; set; }
    }
}
