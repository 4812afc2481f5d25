using System;
using System.Linq;
using System.Linq.Expressions;

namespace Eltatra.Data
{
    /// <summary>
    /// Basically, this removes the accumulation of "ThenBy" throughout, keeping it simple to read. 
    /// This serves as basically a Fluent layer used for ordering, similar to:
    /// 
    /// _db.AgenciesWithComplianceHistory(agencyType)
    ///     .OrderBy(b => b.DName)
    ///     .ThenBy(b => b.FacilitySiteId)
    ///     .ThenBy(b => b.RptYr)
    ///     .ThenBy(b => b.RptTypeDesc)
    ///     .ThenBy(b => b.ContactName)
    /// </summary>
    
    public class Orderable<T>
    {
        IQueryable<T> _queryable;

        /// <summary>
        /// Wraps a queryable so ordering calls can be chained, with the result read from Queryable.
        /// </summary>
        public Orderable(IQueryable<T> enumerable)
        {
            _queryable = enumerable;
        }

        public IQueryable<T> Queryable
        {
            get { return _queryable; }
        }

        public Orderable<T> Asc<TKey>(Expression<Func<T, TKey>> keySelector)
        {
            // Each call starts a new OrderBy rather than ThenBy, so a later call becomes the
            // primary sort key.
            _queryable = _queryable.OrderBy(keySelector);
            return this;
        }

        public Orderable<T> Asc<TKey1, TKey2>(Expression<Func<T, TKey1>> keySelector1, Expression<Func<T, TKey2>> keySelector2)
        {
            // The first selector is the primary key; the second breaks ties.
            _queryable = _queryable.OrderBy(keySelector1).ThenBy(keySelector2);
            return this;
        }

        public Orderable<T> Asc<TKey1, TKey2, TKey3>(Expression<Func<T, TKey1>> keySelector1, Expression<Func<T, TKey2>> keySelector2, Expression<Func<T, TKey3>> keySelector3)
        {
            // Ordering priority runs from the first selector to the third.
            _queryable = _queryable.OrderBy(keySelector1).ThenBy(keySelector2).ThenBy(keySelector3);
            return this;
        }

        public Orderable<T> Desc<TKey>(Expression<Func<T, TKey>> keySelector)
        {
            _queryable = _queryable.OrderByDescending(keySelector);
            return this;
        }

        public Orderable<T> Desc<TKey1, TKey2>(Expression<Func<T, TKey1>> keySelector1, Expression<Func<T, TKey2>> keySelector2)
        {
            // As in Asc, the first selector given is the primary key.
            _queryable = _queryable.OrderByDescending(keySelector1).ThenByDescending(keySelector2);
            return this;
        }

        public Orderable<T> Desc<TKey1, TKey2, TKey3>(Expression<Func<T, TKey1>> keySelector1, Expression<Func<T, TKey2>> keySelector2, Expression<Func<T, TKey3>> keySelector3)
        {
            _queryable = _queryable.OrderByDescending(keySelector1).ThenByDescending(keySelector2).ThenByDescending(keySelector3);
            return this;
        }
    }
}
