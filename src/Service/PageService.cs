using System.Collections.Generic;
using Eltatra.Data;
using Eltatra.Models;
using Eltatra.Utility;

namespace Eltatra.Service
{
    /// <summary>
    /// Pages (keyed by context such as "/ControlDevice/Edit") and their fields' titles, styles and
    /// help texts; also the SCC lookups.
    /// </summary>
    public class PageService : BaseService
    {
        public PageData PageData { get; set; }
        public PageFieldData PageFieldData { get; set; }

        public override void Init()
        {
            base.Init();
            ArgumentValidationUtility.ThrowOnNull(PageData, "PageData");
            ArgumentValidationUtility.ThrowOnNull(PageFieldData, "PageFieldData");
        }

        /// <summary>
        /// The fields of the page with this context, keyed by field key; empty when there is no
        /// such page.
        /// </summary>
        public virtual Dictionary<string, PageFieldModel> GetPageFields(string pageContext)
        {
            var fields = new Dictionary<string, PageFieldModel>();
            var page = PageData.GetByKey(pageContext);
            if (page != null)
            {
                foreach (var field in PageFieldData.GetByPageId(page.Id))
                {
                    fields[field.Key] = field;
                }
            }
            return fields;
        }

        public virtual List<PageFieldModel> GetPageFields(int pageId)
        {
            return PageFieldData.GetByPageId(pageId);
        }

        public PageModel GetPage(int pageId)
        {
            return PageData.GetById(pageId);
        }

        /// <summary>
        /// The page with this context; a new one titled by the context is stored when missing.
        /// </summary>
        public PageModel GetOrCreatePage(string pageContext)
        {
            var page = PageData.GetByKey(pageContext);
            if (page == null)
            {
                page = new PageModel { Key = pageContext, Title = pageContext };
                PageData.SaveOrUpdate(page);
            }
            return page;
        }

        /// <summary>
        /// The field with this key on the page of this context; both are stored when missing, the
        /// field titled by its key.
        /// </summary>
        public PageFieldModel CreateDefaultField(string pageContext, string key)
        {
            var page = GetOrCreatePage(pageContext);
            var field = PageFieldData.GetSingle(f => f.PageId == page.Id && f.Key == key);
            if (field == null)
            {
                field = new PageFieldModel { PageId = page.Id, Key = key, Title = key };
                PageFieldData.SaveOrUpdate(field);
            }
            return field;
        }

        public void UpdatePageHelp(int pageId, string helpText)
        {
            var page = PageData.GetById(pageId);
            page.HelpText = helpText;
            PageData.Update(page);
        }

        /// <summary>
        /// Does nothing when there is no such field (none was chosen).
        /// </summary>
        public void UpdateFieldHelp(int fieldId, string helpText)
        {
            var field = PageFieldData.GetById(fieldId);
            if (field == null) return;
            field.HelpText = helpText;
            PageFieldData.Update(field);
        }

        public List<SimpleLookupItem> GetSimpleLookupItemForScc(string queryName, string levelOne, string levelTwo, string levelThree, int year)
        {
            return SimpleLookupItemData.GetByCustomQueryForScc(queryName, levelOne, levelTwo, levelThree, year);
        }
    }
}
