/*
 * Lists news items whose display window covers the current local time, projected to
 * SimpleNewsItemModel with id, title and start date.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NHibernate;
using NHibernate.Linq;
using Eltatra.Models;
using System.Linq.Expressions;
using NHibernate.Transform;

namespace Eltatra.Data
{
    public class NewsData : BaseData<NewsItemModel>
    {
        public List<SimpleNewsItemModel> GetActiveList()
        {
            // An item is active once it has started and has no end date or ends now or later; for
            // example, an item that ended yesterday is dropped, and an open-ended one stays.
            return GetSession().Query<NewsItemModel>()
                .Where(d => d.StartDate <= DateTime.Now && (!d.EndDate.HasValue || d.EndDate >= DateTime.Now))
                .Select(d => new SimpleNewsItemModel(d.Id, d.Title, d.StartDate)).ToList();
        }

        public List<SimpleNewsItemModel> GetActiveList(int exeptId)
        {
            // Applies the same active-window filter and leaves out the item with the given id.
            return GetSession().Query<NewsItemModel>().Where(d => d.StartDate <= DateTime.Now && (!d.EndDate.HasValue || d.EndDate >= DateTime.Now) && d.Id != exeptId).Select(d => new SimpleNewsItemModel(d.Id, d.Title, d.StartDate)).ToList();
        }
    }
}
