/*
 * Finds a page by its key, ignoring case.
 */
using System.Linq;
using NHibernate;
using NHibernate.Linq;
using Eltatra.Models;
using NHibernate.Transform;
using NHibernate.Criterion;

namespace Eltatra.Data
{
    public class PageData : BaseData<PageModel>
    {
        public PageModel GetByKey(string key)
        {
            // Both sides are lowercased, so "Home" matches "home"; returns null when no page
            // matches.
            return GetSession().Query<PageModel>().Where(m => m.Key.ToLowerInvariant().Equals(key.ToLowerInvariant())).FirstOrDefault();
        }
    }
}
