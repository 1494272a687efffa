/*
 * Migrations configuration for FenririoDBContext with automatic migrations turned on; its Seed
 * adds no data.
 */
namespace peltaRia.Data.Migrations
{
    using System.Data.Entity;
    using System.Data.Entity.Migrations;
    using peltaRia.Data.DBContext;
    using peltaRia.Data.Domain.Backstage;
    
    internal sealed class Configuration : DbMigrationsConfiguration<FenririoDBContext>
    {
        public Configuration()
        {
            AutomaticMigrationsEnabled = true;
            // Lets automatic migrations drop columns or tables even when that deletes stored data.
            AutomaticMigrationDataLossAllowed = true;
        }

        protected override void Seed(FenririoDBContext context)
        {
        }
    }
}
