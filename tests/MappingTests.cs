using Eltatra.Models;
using FluentNHibernate.Cfg;
using FluentNHibernate.Cfg.Db;
using Xunit;

namespace Eltatra.Tests
{
    public class MappingTests
    {
        /// <summary>
        /// Builds the session factory from every map of the assembly, as SessionFactoryProvider
        /// does; NHibernate checks each map against its class. No database is opened.
        /// </summary>
        [Fact]
        public void EveryMapFitsItsClass()
        {
            var config = Fluently.Configure()
                .Database(PostgreSQLConfiguration.PostgreSQL82.ConnectionString("Server=127.0.0.1;Database=none"))
                .Mappings(m => m.FluentMappings.AddFromAssemblyOf<BaseIdentityModel>())
                .ExposeConfiguration(c => c.SetProperty("hbm2ddl.keywords", "none"))
                .BuildConfiguration();
            config.BuildSessionFactory().Dispose();
        }
    }
}
