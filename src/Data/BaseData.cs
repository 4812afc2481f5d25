using System;
using System.Data;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using log4net;
using NHibernate;
using NHibernate.Linq;
using Spring.Data.Common;
using Spring.Data.Generic;
using Spring.Objects.Factory;
using Eltatra.Utility;
using Eltatra.Models;

namespace Eltatra.Data
{
    /// <summary>
    /// Summary description for BaseData
    /// </summary>
    public abstract class BaseData : AdoDaoSupport, Eltatra.Data.IBaseData
    {
        #region Class Members
        /// <summary>
        /// This field is static and shared by every subclass. Each constructor overwrites it with a
        /// logger for the type most recently constructed.
        /// </summary>
        internal static ILog Log;
        private ISessionFactory _sessionFactory;
        private ISession _currentSession;

        /// <summary>
        /// The last session opened on this thread, so that another request's GetSession on the
        /// same shared data object does not leave this request's query without its session.
        /// </summary>
        [ThreadStatic]
        private static ISession _threadSession;
		#endregion Class Members
        #region Properties

		public IPropertyPlaceholder Properties
		{
			get;
			set;
		}

        /// <summary>
        /// Current session factory being used.
        /// </summary>
        public ISessionFactory SessionFactory { protected get { return _sessionFactory; } set { _sessionFactory = value; } }

        #endregion Properties

        /// <summary>
        /// Constructor.
        /// </summary>
        public BaseData()
        {
            Log = LogManager.GetLogger(this.GetType());
        }

        #region Methods

        /// <summary>
        /// Returns the space-lean data type for comparison.
        /// </summary>
        public DbProviderType DbProviderType
        {
            get
            {
                // The provider is chosen by substring. Any product name without "Oracle" is
                // treated as SQL Server.
                if (DbProvider.DbMetadata.ProductName.Contains("Oracle"))
                {
                    return DbProviderType.Oracle;
                }

                return DbProviderType.MsSql;
            }
        }

        /// <summary>
        /// Get Session.
        /// </summary>
        public ISession GetSession()
        {
            Log.Debug("Getting Session...");

            // Every call opens a new session, and the caller owns it and must dispose it. The last
            // one is also held here: a query made on GetSession() without keeping the session
            // would otherwise lose it to the garbage collector before it runs.
            if (SessionFactory != null)
            {
                _currentSession = _threadSession = SessionFactory.OpenSession();
                return _currentSession;
            }
            // Thrown when SessionFactory was never injected.
            throw new ArgumentNullException("Session is null.");
        }

        /// <summary>
        /// Called by Spring to ensure all dependencies has been met.
        /// </summary>
        public virtual void Init()
        {
            // Properties must be set because GetDefaultPageSize reads the page size setting from
            // it.
            ArgumentValidationUtility.ThrowOnNull(Properties, "Properties");
        }

        /// <summary>
        /// Converst DB null for dates
        /// </summary>
        /// <param name="val"></param>
        /// <returns></returns>
        public object GetDateTimeDbParam(DateTime val)
        {
            // DateTime.MinValue stands for "no date" and is written as a database null.
            if (val == DateTime.MinValue)
            {
                return DBNull.Value;
            }

            return val;
        }

        /// <summary>
        /// Converst parameter naming into Oracle compliant naming.
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public string CreateParameterName(string name)
        {
            return AdoTemplate.DbProvider.CreateParameterName(name);
        }

        /// <summary>
        /// Gets the value of an out parameter.
        /// </summary>
        /// <param name="name"></param>
        /// <param name="args"></param>
        /// <returns></returns>
        public object GetOutParamValue(string name, IDbParameters args)
        {
            // Oracle parameters are looked up by their bare name. Other providers use the
            // provider-formatted name from CreateParameterName.
            if (DbProviderType == DbProviderType.Oracle)
            {
                return args[name].Value;
            }
            else
            {
                return args[CreateParameterName(name)].Value;
            }
        }

        /// <summary>
        /// Returns DBNull value
        /// </summary>
        /// <param name="val"></param>
        /// <returns></returns>
        public object GetNullableDbParam(object val)
        {
            if (val == null)
            {
                return DBNull.Value;
            }
            else
            {
                return val;
            }
        }


        /// <summary>
        /// Returns DBNull value for Strings
        /// </summary>
        /// <param name="val"></param>
        /// <returns></returns>
        public object GetNullableDbStringParam(string val)
        {
            // Null, empty, whitespace-only and the word "null" in any case (e.g. " NULL ") all
            // become a database null. Other strings pass through untrimmed.
            if (!string.IsNullOrEmpty(val) &&
                !string.IsNullOrEmpty(val.Trim()) &&
                !val.Trim().ToLower().Equals("null"))
            {
                return val;
            }
            else
            {
                return DBNull.Value;
            }
        }

		/// <summary>
		/// Returns string representation of object.
		/// </summary>
		/// <returns></returns>
		public override string ToString()
		{
			return ReflectionUtility.GetPublicPropertiesString(this);
		}

        /// <summary>
        /// Creates a new queryable object using the session from session factor.
        /// The user needs to dispose the returned object after calling ToList()
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <returns></returns>
        public virtual IQueryable<T> Query<T>() where T :  BaseIdentityModel
        {
            return GetSession().Query<T>();
        }

        /// <summary>
        /// Returns a count for a given predicate in the current session.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="order"></param>
        /// <returns></returns>
        public int Count<T>(Expression<Func<T, bool>> predicate) where T : BaseIdentityModel
        {
            using (ISession session = GetSession())
            {
                // Runs in its own session, which is disposed once the count returns.
                return session.Query<T>().Count(predicate);
            }
        }

        /// <summary>
        /// Returns all instances for the given Model type
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <typeparam name="ID"></typeparam>
        /// <param name="order"></param>
        /// <returns></returns>
        public IList<Obj> GetAll<Obj>()
        {
            using (ISession session = GetSession())
            {
                // ToList runs the query before the session is disposed, so the list returned does
                // not depend on the session.
                return session.Query<Obj>().Select(d => d).ToList();
            }
        }

        /// <summary>
        /// Gets a single object that matches the given predicate
        /// Pre-Session version
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="session"></param>
        /// <param name="predicate"></param>
        /// <returns></returns>
        public Obj GetSingle<Obj>(ISession session, Expression<Func<Obj, bool>> predicate)
            where Obj : BaseIdentityModel
        {
            // Null when nothing matches. SingleOrDefault throws InvalidOperationException when
            // more than one row matches.
            return session.Query<Obj>().SingleOrDefault<Obj>(predicate);
        }

        /// <summary>
        /// Gets a single object that matches the given predicate
        /// Defaults to null if no match
        /// </summary>
        /// <typeparam name="Obj"></typeparam>
        /// <param name="predicate"></param>
        /// <returns></returns>
        public Obj GetSingle<Obj>(Expression<Func<Obj, bool>> predicate)
            where Obj : BaseIdentityModel
        {
            using (ISession session = GetSession())
            {
                // Same rule: null for no match, an exception for more than one.
                return session.Query<Obj>().SingleOrDefault<Obj>(predicate);
            }
        }

        /// <summary>
        /// Gets a single object that matches the given predicate
        /// Defaults to null if no match
        /// </summary>
        /// <typeparam name="Obj"></typeparam>
        /// <param name="predicate"></param>
        /// <returns></returns>
        public Obj GetSingle<Obj>(Expression<Func<Obj, bool>> predicate, Expression<Func<Obj, Obj>> selectPredicate)
            where Obj : BaseIdentityModel
        {
            using (ISession session = GetSession())
            {
                // The projection runs before the filter, so the predicate sees the projected
                // object.
                return session.Query<Obj>().Select<Obj, Obj>(selectPredicate).SingleOrDefault<Obj>(predicate);
            }
        }

        /// <summary>
        /// Gets each object that matches the given predicate
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="predicate"></param>
        /// <returns></returns>
        public IList<Obj> Get<Obj>(Expression<Func<Obj, bool>> predicate, Expression<Func<Obj, Obj>> selectPredicate)
            where Obj : BaseIdentityModel
        {
            using (ISession session = GetSession())
            {
                // Materialised inside the using block so the query runs while the session is still
                // open.
                return session.Query<Obj>().Where<Obj>(predicate).Select<Obj, Obj>(selectPredicate).ToList();
            }
        }

        /// <summary>
        /// Gets each object that matches the given predicate
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="predicate"></param>
        /// <returns></returns>
        public IList<Obj> Get<Obj>(Expression<Func<Obj, bool>> predicate)
            where Obj : BaseIdentityModel
        {
            using (ISession session = GetSession())
            {
                // Materialised inside the using block so the query runs while the session is still
                // open.
                return session.Query<Obj>().Where<Obj>(predicate).ToList<Obj>();
            }
        }

        /// <summary>
        /// Gets each object that matches the given predicate
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="predicate"></param>
        /// <returns></returns>
        public IQueryable<Obj> Get<Obj>(Expression<Func<Obj, bool>> predicate, ISession session)
            where Obj : BaseIdentityModel
        {
            // Deferred. The caller's session must stay open until the result is enumerated.
            return session.Query<Obj>().Where<Obj>(predicate);
        }

        /// <summary>
        /// Fetches from DB based of ordering and filter inforamtion.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="order"></param>
        /// <param name="pageNum"></param>
        /// <param name="pageSize"></param>
        /// <returns></returns>
        public IList<Obj> Get<Obj>(Expression<Func<Obj, bool>> predicate,
                                         Action<Orderable<Obj>> order,
                                         int pageNum,
                                         int pageSize)
                                         where Obj : BaseIdentityModel
        {
            // A page size below 1 falls back to the configured default.
            if (pageSize < 1)
            {
                pageSize = GetDefaultPageSize();
            }

            using (ISession session = GetSession())
            {
                // pageNum is zero-based. For example, page 2 with a size of 20 skips 40 rows and
                // takes the next 20.
                return Fetch<Obj>(predicate, order, session).Skip(pageNum * pageSize).Take(pageSize).ToList();
            }
        }

        /// <summary>
        /// Generic fetching mechanism.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="predicate"></param>
        /// <param name="order"></param>
        /// <returns></returns>
		public virtual IQueryable<T> Fetch<T>(Expression<Func<T, bool>> predicate,
                                              Action<Orderable<T>> order,
                                              ISession session)
                                              where T : BaseIdentityModel
        {
            Orderable<T> orderable = new Orderable<T>(Get<T>(predicate, session));
            // The callback applies ordering to the filtered query. Paging is only stable when it
            // sets an order.
            order(orderable);
            return orderable.Queryable;
        }

        /// <summary>
        /// Session agnostic save method.
        /// Returns saved object (with ID).
        /// </summary>
        /// <typeparam name="Obj"></typeparam>
        /// <param name="obj"></param>
        /// <returns></returns>
        public Obj Create<Obj>(Obj obj) where Obj : BaseIdentityModel
        {
            using (ISession session = GetSession())
            {
                // The same instance is returned, carrying the id assigned by the session.
                session.SaveOrUpdate(obj);
                return obj;
            }
        }

        /// <summary>
        /// Gets an object given the id.
        /// </summary>
        /// <typeparam name="Obj"></typeparam>
        /// <param name="id"></param>
        /// <returns></returns>
        public Obj GetById<Obj>(int id) where Obj : BaseIdentityModel
        {
            using (ISession session = GetSession())
            {
                // Null when no row has this id.
                return session.Query<Obj>().SingleOrDefault(o => o.Id == id);
            }
        }


        /// <summary>
        /// Checks if something exists
        /// </summary>
        /// <typeparam name="Obj"></typeparam>
        /// <param name="session"></param>
        /// <param name="predicate"></param>
        /// <returns></returns>
        public bool Exists<Obj>(Expression<Func<Obj, bool>> predicate, ISession session)
            where Obj : IIdentifiable
        {
            // Any stops at the first match and does not load the whole set.
            return session.Query<Obj>().Any<Obj>(predicate);
        }

        /// <summary>
        /// Saves an object.
        /// </summary>
        /// <typeparam name="Obj"></typeparam>
        /// <param name="obj"></param>
        /// <param name="session"></param>
        /// <returns></returns>
        public Obj Create<Obj>(Obj obj, ISession session) where Obj : BaseIdentityModel
        {
            // The id is assigned by the caller's session. Flushing and committing are left to the
            // caller.
            session.Save(obj);
            return obj;
        }

        /// <summary>
        /// Updates an object.
        /// </summary>
        /// <typeparam name="Obj"></typeparam>
        /// <param name="obj"></param>
        /// <param name="session"></param>
        public void Update<Obj>(Obj obj) where Obj : BaseIdentityModel
        {
            // We use using because this is the end of the line.
            // The object we're passed in will likely be attached
            // only to us (or their use of BeginTransaction will
            // be valid (but we don't really know that). 
            using (ISession session = GetSession())
            {
                // The update commits in its own transaction. Disposing the transaction before
                // Commit rolls it back.
                using (ITransaction t = session.BeginTransaction())
                {
                    session.Update(obj);
                    t.Commit();
                }
            }
        }

        /// <summary>
        /// Updates an object.
        /// </summary>
        /// <typeparam name="Obj"></typeparam>
        /// <param name="obj"></param>
        /// <param name="session"></param>
        public void Update<Obj>(Obj obj, ISession session) where Obj : BaseIdentityModel
        {
            // Uses the caller's session. Nothing is flushed or committed here.
            session.Update(obj);
        }

        /// <summary>
        /// Updates an object.
        /// </summary>
        /// <typeparam name="Obj"></typeparam>
        /// <param name="obj"></param>
        /// <param name="session"></param>
        public void SaveOrUpdate<Obj>(Obj obj, ISession session) where Obj : BaseIdentityModel
        {
            // Uses the caller's session. Nothing is flushed or committed here.
            session.SaveOrUpdate(obj);
        }

        /// <summary>
        /// Updates an object.
        /// </summary>
        /// <typeparam name="Obj"></typeparam>
        /// <param name="obj"></param>
        public void SaveOrUpdate<Obj>(Obj obj) where Obj : BaseIdentityModel
        {
            using (ISession session = GetSession())
            {
                session.SaveOrUpdate(obj);
                // No transaction is used here, so Flush is what pushes the insert or update out
                // before the session closes.
                session.Flush();
            }
        }

        /// <summary>
        /// Deletes an object by id
        /// </summary>
        /// <typeparam name="Obj"></typeparam>
        /// <param name="id"></param>
        /// <param name="session"></param>
        public void Delete<Obj>(int id) where Obj : BaseIdentityModel
        {
            using (ISession session = GetSession())
            {
                using (ITransaction t = session.BeginTransaction())
                {
                    // GetById loads the entity through a separate session. The delete commits in
                    // this method's transaction.
                    session.Delete(GetById<Obj>(id));
                    t.Commit();
                }
            }
        }


        /// <summary>
        /// Deletes an object by id
        /// </summary>
        /// <typeparam name="Obj"></typeparam>
        /// <param name="id"></param>
        /// <param name="session"></param>
        public void Delete<Obj>(int id, ISession session) where Obj : BaseIdentityModel
        {
            // Uses the caller's session, and no flush or commit happens here.
            session.Delete(GetById<Obj>(id));
        }

        /// <summary>
        /// Deletes an object
        /// </summary>
        /// <typeparam name="Obj"></typeparam>
        /// <param name="obj"></param>
        /// <param name="session"></param>
        public void Delete<Obj>(Obj obj, ISession session) where Obj : BaseIdentityModel
        {
            session.Delete(obj);
            return;
        }

        /// <summary>
        /// Default page size
        /// </summary>
        /// <returns></returns>
        private int GetDefaultPageSize()
        {
            int pageSize = 0;
            // A missing or non-numeric setting leaves pageSize at 0. Take(0) then returns an empty
            // page.
            int.TryParse(Properties.Get("default.list.page.size"), out pageSize);
            return pageSize;
        }
    }
    #endregion Methods
}
