// Replaces part of Spring.NET (Spring.Data.Core, Spring.Data.Generic): AdoTemplate, which runs SQL text
// and stored procedures on a connection of its own, and AdoDaoSupport, the base of data access classes.
using System;
using System.Data;
using Spring.Data.Common;

namespace Spring.Data.Core
{
    /// <summary>
    /// Runs one command per call on a new connection of DbProvider. With CommandType.StoredProcedure the
    /// provider calls the procedure by name (Npgsql: SELECT * FROM name(inputs), and the columns of the
    /// first row fill the output parameters of the same names).
    /// </summary>
    public class AdoTemplate
    {
        public AdoTemplate()
        {
        }

        public AdoTemplate(IDbProvider provider)
        {
            DbProvider = provider;
        }

        public IDbProvider DbProvider { get; set; }

        public IDbParameters CreateDbParameters()
        {
            return new DbParameters(DbProvider);
        }

        public int ExecuteNonQuery(CommandType commandType, string sql, IDbParameters parameters)
        {
            return Execute(commandType, sql, parameters, c => c.ExecuteNonQuery());
        }

        public object ExecuteScalar(CommandType commandType, string sql, IDbParameters parameters)
        {
            return Execute(commandType, sql, parameters, c => c.ExecuteScalar());
        }

        private T Execute<T>(CommandType commandType, string sql, IDbParameters parameters, Func<IDbCommand, T> action)
        {
            using (IDbConnection connection = DbProvider.CreateConnection())
            {
                connection.Open();
                using (IDbCommand command = connection.CreateCommand())
                {
                    command.CommandType = commandType;
                    command.CommandText = sql;
                    foreach (IDbDataParameter parameter in parameters.Parameters) command.Parameters.Add(parameter);
                    try
                    {
                        return action(command);
                    }
                    finally
                    {
                        // The parameters keep their output values and may join another command.
                        command.Parameters.Clear();
                    }
                }
            }
        }
    }
}

namespace Spring.Data.Generic
{
    using Spring.Data.Core;

    /// <summary>
    /// Base of data access classes: setting DbProvider makes an AdoTemplate on it.
    /// </summary>
    public abstract class AdoDaoSupport
    {
        public AdoTemplate AdoTemplate { get; set; }

        public IDbProvider DbProvider
        {
            get { return AdoTemplate == null ? null : AdoTemplate.DbProvider; }
            set { AdoTemplate = new AdoTemplate(value); }
        }
    }
}
