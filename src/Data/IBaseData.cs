/*
 * Declares a generic NHibernate-backed data-access contract for entities derived from
 * BaseIdentityModel: lookups by predicate, id or page, plus create, update, save-or-update, delete
 * and count. Many operations come in pairs, one taking an ISession and one without, so callers can
 * run several calls in a session obtained from GetSession.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using NHibernate;
using Eltatra.Models;

namespace Eltatra.Data
{
    public interface IBaseData
    {
        ISession GetSession();
        void Update<Obj>(Obj obj) where Obj : BaseIdentityModel;
        void Update<Obj>(Obj obj, ISession session) where Obj : BaseIdentityModel;
        void SaveOrUpdate<Obj>(Obj obj) where Obj : BaseIdentityModel;
        void SaveOrUpdate<Obj>(Obj obj, ISession session) where Obj : BaseIdentityModel;
        Obj GetSingle<Obj>(ISession session, Expression<Func<Obj, bool>> predicate) where Obj : BaseIdentityModel;
        Obj GetSingle<Obj>(Expression<Func<Obj, bool>> predicate) where Obj : BaseIdentityModel;
        Obj GetSingle<Obj>(Expression<Func<Obj, bool>> predicate, Expression<Func<Obj, Obj>> selectPredicate) where Obj : BaseIdentityModel;
        Obj GetById<Obj>(int id) where Obj : BaseIdentityModel;
        /// <summary>
        /// Unlike most members, Exists has no sessionless overload and is constrained only to
        /// IIdentifiable.
        /// </summary>
        bool Exists<Obj>(Expression<Func<Obj, bool>> predicate, ISession session) where Obj : IIdentifiable;
        IList<Obj> Get<Obj>(Expression<Func<Obj, bool>> predicate) where Obj : BaseIdentityModel;
        IList<Obj> Get<Obj>(Expression<Func<Obj, bool>> predicate, Expression<Func<Obj, Obj>> selectPredicate) where Obj : BaseIdentityModel;
        /// <summary>
        /// The order callback receives an Orderable of Obj for setting sort order before pageNum
        /// and pageSize pick the page.
        /// </summary>
        IList<Obj> Get<Obj>(Expression<Func<Obj, bool>> predicate, Action<Orderable<Obj>> order, int pageNum, int pageSize) where Obj : BaseIdentityModel;
        /// <summary>
        /// GetAll has no type constraint.
        /// </summary>
        IList<Obj> GetAll<Obj>();
        void Delete<Obj>(Obj obj, ISession session) where Obj : BaseIdentityModel;
        void Delete<Obj>(int id) where Obj : BaseIdentityModel;
        void Delete<Obj>(int id, ISession session) where Obj : BaseIdentityModel;
        Obj Create<Obj>(Obj obj) where Obj : BaseIdentityModel;
        Obj Create<Obj>(Obj obj, ISession session) where Obj : BaseIdentityModel;
        int Count<Obj>(Expression<Func<Obj, bool>> predicate) where Obj : BaseIdentityModel;
    }
}
