using System;
using System.Collections.Generic;
using System.Linq;
using Spring.Data.Core;
using Eltatra.Models;
using log4net;
using NHibernate;
using NHibernate.Linq;
using System.Linq.Expressions;

namespace Eltatra.Data
{
    /// <summary>
    /// A generic Data Access Layer (DAL) which provides all "plumbing" for its children.
    /// </summary>
    /// <typeparam name="T">Any object that is a <see cref="BaseIdentityModel"/></typeparam>
    public abstract class BaseData<T> : BaseData, IBaseData<T> where T : BaseIdentityModel
    {
        /// <summary>
        /// Gets all rows associated with the model, else returns an empty list
        /// </summary>
        /// <returns>returns all objects</returns>
        public IList<T> GetAll()
        {
            using (ISession session = GetSession()) {
                // ToList runs inside the session; an empty table gives an empty list, not null.
                return session.Query<T>().Select(d => d).ToList();
            }
        }

        /// <summary>
        /// Attempts to get the object matching the given predicate.
        /// </summary>
        /// <param name="predicate">Expression used to match the object</param>
        /// <returns>Single object that matches expression, else return null</returns>
        public T GetSingle(Expression<Func<T, bool>> predicate)
        {
            using (ISession session = GetSession()) {
                // SingleOrDefault throws when more than one row matches, so the predicate must
                // pick at most one row.
                return session.Query<T>().SingleOrDefault(predicate);
            }
        }

        /// <summary>
        /// Attempts to match all objects that satisfies the predicate.
        /// </summary>
        /// <param name="predicate">Expression used to match objects</param>
        /// <returns>List of objects matching predicate, else return empty list</returns>
        public IList<T> Get(Expression<Func<T, bool>> predicate)
        {
            using (ISession session = GetSession()) {
                return session.Query<T>().Where(predicate).ToList();
            }
        }

        /// <summary>
        /// Attempts to match an object by its ID.
        /// </summary>
        /// <param name="id">ID of object to match</param>
        /// <returns>Matching object, else null</returns>
        public T GetById(int id)
        {
            using (ISession session = GetSession()) {
                IQueryable<T> query = session.Query<T>().Where(d => d.Id == id);
                // FirstOrDefault returns null when no row has this ID.
                return query.FirstOrDefault();
            }
        }

        /// <summary>
        /// Creates a new record based upon the given object
        /// </summary>
        /// <param name="obj">Object to create a record for</param>
        /// <returns>The passed in object, else null</returns>
        public T Create(T obj)
        {
            using (var session = GetSession()) {
                // Flush makes sure the write reaches the database before the session is disposed.
                session.SaveOrUpdate(obj);
                session.Flush();
                return obj;
            }
        }


        /// <summary>
        /// Creates a new record based upon the given object
        /// </summary>
        /// <param name="obj">Object to create a record for</param>
        /// <returns>The passed in object, else null</returns>
        public T Create(T obj, ISession session)
        {
            // The write takes place when the caller flushes or commits this session.
            session.SaveOrUpdate(obj);
            return obj;
        }


        /// <summary>
        /// Updates an existing record to the state on the passed in object
        /// </summary>
        /// <param name="obj">State of the record to update to</param>
        public void Update(T obj)
        {
            using (ISession session = GetSession()) {
                using (var transaction = session.BeginTransaction()) {
                    // Update attaches the object as persistent and throws if this session already
                    // holds another instance with the same ID.
                    session.Update(obj);
                    transaction.Commit();
                }
            }
        }


        /// <summary>
        /// Updates an existing record to the state on the passed in object
        /// </summary>
        /// <param name="obj">State of the record to update to</param>
        public void Update(T obj, ISession session)
        {
            session.Update(obj);
        }


        public void SaveOrUpdate(T obj, ISession session)
        {
            session.SaveOrUpdate(obj);
        }

        public void SaveOrUpdate(T obj)
        {
            using (ISession session = GetSession()) {
                session.SaveOrUpdate(obj);
                // Flush makes sure the write reaches the database before the session is disposed.
                session.Flush();
            }
        }

        /// <summary>
        /// Deletes a record by its ID
        /// </summary>
        /// <param name="id">ID of record to delete</param>
        public void Delete(int id)
        {
            using (ISession session = GetSession()) {
                using (var transaction = session.BeginTransaction()) {
                    // GetById opens its own session, so the object is loaded in a different
                    // session from the one that deletes it; a missing ID passes null to Delete.
                    session.Delete(GetById(id));
                    transaction.Commit();
                }
            }
        }

        /// <summary>
        /// Deletes a record by its ID
        /// </summary>
        /// <param name="id">ID of record to delete</param>
        public void Delete(int id, ISession session)
        {
            // The object is loaded through a separate session and then deleted in the caller's
            // session.
            session.Delete(GetById(id));
        }

        /// <summary>
        /// Deletes the given record
        /// </summary>
        /// <param name="obj">Record to delete</param>
        public void Delete(T obj, ISession session)
        {
            session.Delete(obj);
        }
    }
}
