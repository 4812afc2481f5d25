#region Using Directives

using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using NHibernate;
using Eltatra.Models;
using Eltatra.Utility;

#endregion

namespace Eltatra.Data
{
    /// <summary>
    /// Data interface for all Model classes
    /// </summary>
    /// <typeparam name="T">type that extends BaseIdentityModel</typeparam>
    public interface IBaseData<T> : IBaseData where T : BaseIdentityModel
    {
        #region Properties

        /// <summary>
        /// Provides access to the snake case application properties from the Spring.config
        /// Note: use spring to inject the implementing class with properties
        /// </summary>
        IPropertyPlaceholder Properties
        {
            // Implementations get this from Spring injection, so it stays null until the container
            // has wired the object; calling members that read properties before then fails.
            get; set;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Creates a new instance of the model.
        /// </summary>
        /// <param name="obj">model instance</param>
        /// <returns>created model instance</returns>
        T Create(T obj);

        /// <summary>
        /// Creates a new instance of the model using an existing nhibernate session.
        /// </summary>
        /// <param name="obj">model instance</param>
        /// <param name="session">nhibernate session</param>
        /// <returns>created model instance</returns>
        T Create(T obj, ISession session);

        /// <summary>
        /// Deletes the instance of the model.
        /// </summary>
        /// <param name="id">primary key id of the model instance</param>
        void Delete(int id);

        /// <summary>
        /// Deletes the instance of the model using an existing nhibernate session.
        /// </summary>
        /// <param name="id">primary key id of the model instance</param>
        /// <param name="session">nhibernate session</param>
        void Delete(int id, ISession session);

        /// <summary>
        /// Deletes the instance of the model using an existing nhibernate session.
        /// </summary>
        /// <param name="obj">model instance</param>
        /// <param name="session">nhibernate session</param>
        void Delete(T obj, ISession session);

        /// <summary>
        /// Gets instances of the model by the given linq expression.
        /// </summary>
        /// <param name="predicate">linq expression</param>
        /// <returns>list of models</returns>
        IList<T> Get(Expression<Func<T, bool>> predicate);

        /// <summary>
        /// Gets all instances of the model.
        /// </summary>
        /// <returns>list of models</returns>
        IList<T> GetAll();

        /// <summary>
        /// Gets an instance of the model from the database.
        /// </summary>
        /// <param name="id">primary key id</param>
        /// <returns>instance of the model</returns>
        T GetById(int id);

        /// <summary>
        /// Gets an instance of the model by the given linq expression.
        /// </summary>
        /// <param name="predicate">linq expression</param>
        /// <returns>model instance</returns>
        T GetSingle(Expression<Func<T, bool>> predicate);

        /// <summary>
        /// Perform any one time initialization
        /// </summary>
        void Init();

        /// <summary>
        /// Saves or updates an instance of the model.  Performs an insert if 
        /// the instance does not exist based on its primary key, otherwise it performs
        /// an update.
        /// </summary>
        /// <param name="obj">model instance</param>
        void SaveOrUpdate(T obj);

        /// <summary>
        /// Saves or updates an instance of the model using an existing nhibernate session.
        /// Performs an insert if the instance does not exist based on its primary key, 
        /// otherwise it performs an update.
        /// </summary>
        /// <param name="obj">model instance</param>
        /// <param name="session">nhibernate session</param>
        void SaveOrUpdate(T obj, ISession session);

        /// <summary>
        /// Overrides to string method to return the implementor's class name
        /// </summary>
        /// <returns>a string representing the implementor's class name</returns>
        string ToString();

        /// <summary>
        /// Updates an instance of the model.
        /// </summary>
        /// <param name="obj">model instance</param>
        void Update(T obj);

        /// <summary>
        /// Updates an instance of the model using an existing nhibernate session.
        /// </summary>
        /// <param name="obj">model instance</param>
        /// <param name="session">nhibernate session</param>
        void Update(T obj, ISession session);

        #endregion
    }
}
