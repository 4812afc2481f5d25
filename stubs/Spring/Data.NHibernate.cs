// Replaces part of Spring.NET (Spring.Data.NHibernate): the factory object that builds NHibernate's
// session factory from its configured properties.
using System;
using System.Collections.Generic;
using NHibernate;
using NHibernate.Cfg;
using Spring.Data.Common;
using Spring.Objects.Factory;

namespace Spring.Data.NHibernate
{
    /// <summary>
    /// Builds the ISessionFactory on first use: HibernateProperties (dialect, connection.driver_class, ...),
    /// the connection string of DbProvider when given, the hbm mappings of MappingAssemblies, then
    /// PostProcessConfiguration. The context hands out the session factory in its place.
    /// </summary>
    public class LocalSessionFactoryObject : IFactoryObject
    {
        private readonly object sync = new object();
        private ISessionFactory sessionFactory;

        public IDbProvider DbProvider { get; set; }

        public IDictionary<string, string> HibernateProperties { get; set; } = new Dictionary<string, string>();

        public string[] MappingAssemblies { get; set; } = new string[0];

        public Type ObjectType
        {
            get { return typeof(ISessionFactory); }
        }

        public bool IsSingleton
        {
            get { return true; }
        }

        public object GetObject()
        {
            lock (sync)
            {
                if (sessionFactory == null)
                {
                    Configuration config = new Configuration();
                    config.AddProperties(HibernateProperties);
                    if (DbProvider != null) config.SetProperty(global::NHibernate.Cfg.Environment.ConnectionString, DbProvider.ConnectionString);
                    foreach (string assembly in MappingAssemblies) config.AddAssembly(assembly);
                    PostProcessConfiguration(config);
                    sessionFactory = config.BuildSessionFactory();
                }
                return sessionFactory;
            }
        }

        /// <summary>
        /// Called with the configuration before the session factory is built.
        /// </summary>
        protected virtual void PostProcessConfiguration(Configuration config)
        {
        }
    }
}
