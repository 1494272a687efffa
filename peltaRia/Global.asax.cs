using System;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using System.Web.Routing;
using PalGain.Core;
using PalGain.Core.Tasks;
using peltaRia.Data;
using peltaRia.Data.DBContext;
using SqlServerStandIn;

namespace peltaRia
{
    public class MvcApplication : HttpApplication
    {
        protected void Application_Start()
        {
            RouteTable.Routes.MapRoute("Default", "{controller}/{action}/{id}", new { controller = "Home", action = "Index", id = UrlParameter.Optional });
            RegisterEngine(ConfigurationManager.AppSettings["Database"]);
            DependencyResolver.SetResolver(new EngineDependencyResolver());
            TaskRunner.Start(PalGainEngine.Instance.Resolve<IRespository<ScheduleTask>>().Table.ToList());
        }

        /// <summary>
        /// Fills the engine: the database that the setting names ("SqlServer": FenririoDBContext,
        /// one a request; else the in-memory stand-in started from seed.json) and the repositories.
        /// Services and controllers are built by the engine from their constructors.
        /// </summary>
        public static void RegisterEngine(string database)
        {
            var engine = PalGainEngine.Instance;
            if (database == "SqlServer")
            {
                ContextBuilder.InitDataBase();
                engine.Register(typeof(IDbContext), t => HttpContext.Current == null ? new FenririoDBContext()
                    : HttpContext.Current.Items["dbContext"] ?? (HttpContext.Current.Items["dbContext"] = new FenririoDBContext()));
            }
            else
            {
                var context = new InMemoryDbContext();
                context.LoadSeed(Path.Combine(Path.GetDirectoryName(new Uri(typeof(InMemoryDbContext).Assembly.CodeBase).LocalPath), "seed.json"));
                engine.Register(typeof(IDbContext), t => context);
            }
            engine.Register(typeof(IRespository<>), t => Activator.CreateInstance(typeof(EfRepository<>).MakeGenericType(t.GetGenericArguments()), engine.Resolve<IDbContext>()));
        }

        /// <summary>
        /// MVC builds the controllers through the engine, and everything else itself.
        /// </summary>
        private class EngineDependencyResolver : IDependencyResolver
        {
            public object GetService(Type serviceType)
            {
                return typeof(IController).IsAssignableFrom(serviceType) ? PalGainEngine.Instance.Resolve(serviceType) : null;
            }

            public System.Collections.Generic.IEnumerable<object> GetServices(Type serviceType)
            {
                return Enumerable.Empty<object>();
            }
        }
    }
}
