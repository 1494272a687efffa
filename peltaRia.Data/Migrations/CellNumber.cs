/*
 * Migration adding six nullable string columns to dbo.Resultspercentages, matching the
 * Resultspercentage properties from RevDate to CellNumber except FinishDate, which the res
 * migration adds.
 */
namespace peltaRia.Data.Migrations
{
    using System;
    using System.Data.Entity.Migrations;
    
    public partial class CellNumber : DbMigration
    {
        public override void Up()
        {
            AddColumn("dbo.Resultspercentages", "RevDate", c => c.String());
            AddColumn("dbo.Resultspercentages", "TestDate", c => c.String());
            AddColumn("dbo.Resultspercentages", "SampleQuality", c => c.String());
            AddColumn("dbo.Resultspercentages", "laboratoryMethod", c => c.String());
            AddColumn("dbo.Resultspercentages", "Reagents", c => c.String());
            AddColumn("dbo.Resultspercentages", "CellNumber", c => c.String());
        }
        
        /// <summary>
        /// Drops the same six columns in the reverse of Up's order; any data stored in them is lost
        /// on rollback.
        /// </summary>
        public override void Down()
        {
            DropColumn("dbo.Resultspercentages", "CellNumber");
            DropColumn("dbo.Resultspercentages", "Reagents");
            DropColumn("dbo.Resultspercentages", "laboratoryMethod");
            DropColumn("dbo.Resultspercentages", "SampleQuality");
            DropColumn("dbo.Resultspercentages", "TestDate");
            DropColumn("dbo.Resultspercentages", "RevDate");
        }
    }
}
