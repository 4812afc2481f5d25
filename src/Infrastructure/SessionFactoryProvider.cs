/*
 * Extends Spring's NHibernate session factory object to add mappings after Spring has built the
 * configuration from XML. It also exposes the factory that Spring registers as
 * "NHibernateSessionFactory" through a cached static property. Mappings go in this order: base
 * post-processing, then every file in App_Data/Hbm/Overrides, then hbm and fluent mappings from
 * the assembly of BaseIdentityModel. The fluent mappings are also exported as files to
 * App_Data/Hbm/Export.
 */
using System.IO;
using System.Web;
using FluentNHibernate.Cfg;
using FluentNHibernate.Cfg.Db;
using FluentNHibernate.Mapping;
using NHibernate;
using NHibernate.Cfg;
using Eltatra.Models;
using Spring.Data.NHibernate;
using Configuration = NHibernate.Cfg.Configuration;
using log4net;

namespace Eltatra.Infrastructure
{
   public class SessionFactoryProvider : LocalSessionFactoryObject
    {
       private static readonly ILog _log = LogManager.GetLogger(typeof (SessionFactoryProvider));
       private static ISessionFactory _SessionFactory = null;

		private SessionFactoryProvider() { }

		public static ISessionFactory SessionFactory
	    {
				
			get
			{
				// The first access asks Spring for the factory; later accesses return the stored
				// reference.
				if (_SessionFactory != null)
				{
					return _SessionFactory;
				}

				    _SessionFactory = SpringServiceProvider.GetService<ISessionFactory>("NHibernateSessionFactory");
					return _SessionFactory;
			}
	    }

        // Spring calls this post config from XML config
        protected override void PostProcessConfiguration(Configuration config)
        {
            base.PostProcessConfiguration(config);
            
            //load hbm overrides from app_data/hbm/overrides folder.
            LoadHbmOverrides(config, CreateDirIfNotExists(HttpContext.Current.Server.MapPath("~/App_Data/Hbm/Overrides")));

			// Fluently.Configure works on this same Configuration object, so BuildConfiguration
			// adds these mappings to config itself. Both MapPath calls use HttpContext.Current, so
			// this method needs an active HTTP context.
			Fluently.Configure(config)
			.Mappings(m => 
				{
                    m.HbmMappings.AddFromAssemblyOf<BaseIdentityModel>();
                    m.FluentMappings.AddFromAssemblyOf<BaseIdentityModel>().ExportTo(CreateDirIfNotExists(HttpContext.Current.Server.MapPath("~/App_Data/Hbm/Export")));
                }).BuildConfiguration();

		}

        protected string CreateDirIfNotExists(string path)
        {
            if (!Directory.Exists(path))
                Directory.CreateDirectory(path);

            return path;
        }

        protected static void LoadHbmOverrides(Configuration config, string sourceDirectoryPath)
        {
            // Every file in the folder is added, whatever its extension. CreateDirIfNotExists
            // makes sure the folder exists before this runs.
            foreach (var file in new DirectoryInfo(sourceDirectoryPath).GetFiles())
            {
                config.AddXmlFile(file.FullName);
            }
        }
    }
}
