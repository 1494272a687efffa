/*
 * Migration adding a nullable string FinishDate column to dbo.Resultspercentages; Down drops it,
 * deleting any values stored in it.
 */
namespace peltaRia.Data.Migrations
{
    using System;
    using System.Data.Entity.Migrations;
    
    public partial class res : DbMigration
    {
        public override void Up()
        {
            AddColumn("dbo.Resultspercentages", "FinishDate", c => c.String());
        }
        
        public override void Down()
        {
            DropColumn("dbo.Resultspercentages", "FinishDate");
        }
    }
}
