using System.Data.Common;
using System.Data.Entity;
using System.Data.Entity.Core.EntityClient;
using System.Data.Entity.Migrations;
using System.Data.OleDb;
using peltaRia.Data.DBContext;
using peltaRia.Data.Migrations;

namespace peltaRia.Data
{
    public class ContextBuilder
    {
        public static void InitDataBase()
        {
            // Migrations run on first FenririoDBContext use, not here, so this must be called before
            // any context is created.
            Database.SetInitializer(new MigrateDatabaseToLatestVersion<FenririoDBContext, Configuration>());
        }
    }
}
