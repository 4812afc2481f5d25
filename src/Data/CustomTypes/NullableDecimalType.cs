/*
 * Maps a decimal column to a nullable decimal for NHibernate. Reads go through the built-in
 * decimal type and yield either null or a boxed decimal. Writes send either null or the value as
 * text with a dot separator. The type is immutable, so copying, merging and caching pass values
 * through unchanged.
 */
using System;
using System.Data;
using NHibernate;
using NHibernate.Mapping;
using NHibernate.SqlTypes;
using NHibernate.UserTypes;

namespace Eltatra.Data.CustomTypes
{
    public class NullableDecimalType : IUserType
    {

        #region IUserType Members

        /// <summary>
        /// Two nulls compare equal through object.Equals.
        /// </summary>
        public new bool Equals(object x, object y)
        {
            return object.Equals(x, y);

        }

        public int GetHashCode(object x)
        {
            return x.GetHashCode();
        }

        public object NullSafeGet(System.Data.Common.DbDataReader rs, string[] names, NHibernate.Engine.ISessionImplementor session, object owner)
        {
            object obj = NHibernateUtil.Decimal.NullSafeGet(rs, names[0], session);
            decimal? val = null;
            if (obj != null)
            {
                val = (decimal)obj;
            }
            return val;
        }

        public void NullSafeSet(System.Data.Common.DbCommand cmd, object value, int index, NHibernate.Engine.ISessionImplementor session)
        {
            if (value == null)
            {
                NHibernateUtil.Decimal.NullSafeSet(cmd, null, index, session);
                return;

            }

            else
            {
                decimal? val = (decimal?)value;
                // ToString uses the current culture, so under a comma-separator culture 12.5
                // becomes "12,5", and the replace turns it back into "12.5".
                NHibernateUtil.Decimal.NullSafeSet(cmd, val.Value.ToString().Replace(',', '.'), index, session);

            }
        }

        /// <summary>
        /// Returning the same instance is enough because IsMutable is false and decimals are value
        /// types.
        /// </summary>
        public object DeepCopy(object value)
        {
            return value;
        }

        public object Replace(object original, object target, object owner)
        {
            return original;

        }

        public object Assemble(object cached, object owner)
        {
            return cached;
        }

        public object Disassemble(object value)
        {
            return value;
        }

        public SqlType[] SqlTypes
        {
            get { return new SqlType[] { new StringSqlType() }; }
        }

        public Type ReturnedType
        {
            get { return typeof(String); }
        }

        public bool IsMutable
        {
            get { return false; }
        }

        #endregion
    }

}
