/*
 * Loads one page's fields in display order.
 */
using System.Collections.Generic;
using System.Linq;
using NHibernate;
using NHibernate.Transform;
using Eltatra.Models;
using NHibernate.Linq;
using NHibernate.Criterion;

namespace Eltatra.Data
{
    public class PageFieldData : BaseData<PageFieldModel>
    {
        public List<PageFieldModel> GetByPageId(int pageId)
        {
            // Filters on the page id, sorts ascending by Index and drops duplicate entities; an
            // unknown page id gives an empty list.
            return GetSession().Query<PageFieldModel>().Where(f => f.PageId == pageId).OrderBy(f => f.Index).Distinct().ToList();
        }
    }
}
