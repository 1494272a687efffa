/*
 * Migration that adds a non-nullable int PatientNumber column to dbo.Resultspercentages, and drops
 * it again on rollback.
 */
namespace peltaRia.Data.Migrations
{
    using System.Data.Entity.Migrations;
    
    public partial class ADDlie : DbMigration
    {
        public override void Up()
        {
            AddColumn("dbo.Resultspercentages", "PatientNumber", c => c.Int(nullable: false));
        }
        
        public override void Down()
        {
            DropColumn("dbo.Resultspercentages", "PatientNumber");
        }
    }
}
