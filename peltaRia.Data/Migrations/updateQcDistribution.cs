/*
 * Entity Framework migration that makes IssuedDate and CloseDate on dbo.QCDistributions nullable
 * DateTime columns in Up, and required again in Down.
 */
namespace peltaRia.Data.Migrations
{
    using System;
    using System.Data.Entity.Migrations;
    
    public partial class updateQcDistribution : DbMigration
    {
        public override void Up()
        {
            AlterColumn("dbo.QCDistributions", "IssuedDate", c => c.DateTime());
            AlterColumn("dbo.QCDistributions", "CloseDate", c => c.DateTime());
        }
        
        public override void Down()
        {
            // Reverting fails if any row holds a null in either column by then.
            AlterColumn("dbo.QCDistributions", "CloseDate", c => c.DateTime(nullable: false));
            AlterColumn("dbo.QCDistributions", "IssuedDate", c => c.DateTime(nullable: false));
        }
    }
}
