/*
 * Entity Framework migration that adds a nullable DateTime column ModifyDate to
 * dbo.QCDistributions, and whose Down drops it along with its values.
 */
namespace peltaRia.Data.Migrations
{
    using System;
    using System.Data.Entity.Migrations;
    
    public partial class updateQcDistribution1 : DbMigration
    {
        public override void Up()
        {
            AddColumn("dbo.QCDistributions", "ModifyDate", c => c.DateTime());
        }
        
        public override void Down()
        {
            DropColumn("dbo.QCDistributions", "ModifyDate");
        }
    }
}
