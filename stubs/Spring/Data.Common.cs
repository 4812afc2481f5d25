// Replaces part of Spring.NET (Spring.Data.Common): the configured ADO.NET provider and the parameter
// list of a command.
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Data.Common;
using System.Linq;

namespace Spring.Data.Common
{
    public interface IDbMetadata
    {
        string ProductName { get; }

        /// <summary>
        /// What comes before a parameter's name in the text of a command, e.g. ":" in ":id".
        /// </summary>
        string ParameterNamePrefix { get; }
    }

    public interface IDbProvider
    {
        IDbMetadata DbMetadata { get; }

        string ConnectionString { get; }

        IDbConnection CreateConnection();

        IDbDataParameter CreateParameter();

        /// <summary>
        /// The name as written in command text, e.g. ":id" for "id".
        /// </summary>
        string CreateParameterName(string name);
    }

    public class DbMetadata : IDbMetadata
    {
        public string ProductName { get; set; }

        public string ParameterNamePrefix { get; set; }
    }

    /// <summary>
    /// An ADO.NET provider given by ProviderName ("Npgsql") and ConnectionString, or by ConnectionStringName,
    /// the name of an entry of the configuration's connectionStrings (whose providerName is used when
    /// ProviderName is not set).
    /// </summary>
    public class DbProvider : IDbProvider
    {
        private static readonly Dictionary<string, string[]> Known = new Dictionary<string, string[]>(StringComparer.OrdinalIgnoreCase)
        {
            // invariant name: factory type, product name, parameter prefix
            { "Npgsql", new[] { "Npgsql.NpgsqlFactory, Npgsql", "PostgreSQL", ":" } },
        };

        private string connectionString;
        private string providerName;
        private DbProviderFactory factory;
        private DbMetadata metadata;

        public string ConnectionStringName { get; set; }

        public string ConnectionString
        {
            get { return connectionString ?? ConfigurationManager.ConnectionStrings[ConnectionStringName].ConnectionString; }
            set { connectionString = value; }
        }

        public string ProviderName
        {
            get { return providerName ?? ConfigurationManager.ConnectionStrings[ConnectionStringName].ProviderName; }
            set { providerName = value; }
        }

        public IDbMetadata DbMetadata
        {
            get { Load(); return metadata; }
        }

        public IDbConnection CreateConnection()
        {
            Load();
            DbConnection connection = factory.CreateConnection();
            connection.ConnectionString = ConnectionString;
            return connection;
        }

        public IDbDataParameter CreateParameter()
        {
            Load();
            return factory.CreateParameter();
        }

        public string CreateParameterName(string name)
        {
            return DbMetadata.ParameterNamePrefix + name;
        }

        private void Load()
        {
            if (factory != null) return;
            string[] known;
            if (!Known.TryGetValue(ProviderName, out known)) throw new NotSupportedException("Unknown ADO.NET provider " + ProviderName);
            Type type = Type.GetType(known[0], true);
            metadata = new DbMetadata { ProductName = known[1], ParameterNamePrefix = known[2] };
            factory = (DbProviderFactory)type.GetField("Instance").GetValue(null);
        }
    }

    /// <summary>
    /// The parameters of one command. Names are given bare ("p_id"); the indexer also takes them with the
    /// provider's prefix (":p_id"). Output values are there after the command ran.
    /// </summary>
    public interface IDbParameters
    {
        IDbDataParameter Add(string name, DbType parameterType);

        IDbDataParameter Add(string name, DbType parameterType, int size);

        IDbDataParameter AddOut(string name, DbType parameterType);

        IDbDataParameter AddOut(string name, DbType parameterType, int size);

        IDbDataParameter AddInOut(string name, DbType parameterType);

        IDbDataParameter AddInOut(string name, DbType parameterType, int size);

        IDbDataParameter this[string name] { get; }

        IList<IDbDataParameter> Parameters { get; }
    }

    public class DbParameters : IDbParameters
    {
        private readonly IDbProvider provider;
        private readonly List<IDbDataParameter> parameters = new List<IDbDataParameter>();

        public DbParameters(IDbProvider provider)
        {
            this.provider = provider;
        }

        public IList<IDbDataParameter> Parameters
        {
            get { return parameters; }
        }

        public IDbDataParameter Add(string name, DbType parameterType)
        {
            return Add(name, parameterType, 0, ParameterDirection.Input);
        }

        public IDbDataParameter Add(string name, DbType parameterType, int size)
        {
            return Add(name, parameterType, size, ParameterDirection.Input);
        }

        public IDbDataParameter AddOut(string name, DbType parameterType)
        {
            return Add(name, parameterType, 0, ParameterDirection.Output);
        }

        public IDbDataParameter AddOut(string name, DbType parameterType, int size)
        {
            return Add(name, parameterType, size, ParameterDirection.Output);
        }

        public IDbDataParameter AddInOut(string name, DbType parameterType)
        {
            return Add(name, parameterType, 0, ParameterDirection.InputOutput);
        }

        public IDbDataParameter AddInOut(string name, DbType parameterType, int size)
        {
            return Add(name, parameterType, size, ParameterDirection.InputOutput);
        }

        public IDbDataParameter this[string name]
        {
            get
            {
                string prefix = provider.DbMetadata.ParameterNamePrefix;
                string bare = prefix.Length > 0 && name.StartsWith(prefix) ? name.Substring(prefix.Length) : name;
                return parameters.First(p => p.ParameterName == bare);
            }
        }

        private IDbDataParameter Add(string name, DbType parameterType, int size, ParameterDirection direction)
        {
            IDbDataParameter parameter = provider.CreateParameter();
            parameter.ParameterName = name;
            parameter.DbType = parameterType;
            if (size > 0) parameter.Size = size;
            parameter.Direction = direction;
            // An in-out parameter whose value is not set goes in as null.
            parameter.Value = DBNull.Value;
            parameters.Add(parameter);
            return parameter;
        }
    }
}
