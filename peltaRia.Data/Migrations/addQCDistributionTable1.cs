/*
 * Entity Framework migration that adds the join table dbo.LabAndQCDistribution linking
 * UserRequestInfoes to QCDistributions, and replaces the Remarks column on dbo.QCDistributions
 * with Remark. Down undoes both, removing the table's dependencies before the table itself.
 */
namespace peltaRia.Data.Migrations
{
    using System;
    using System.Data.Entity.Migrations;
    
    public partial class addQCDistributionTable1 : DbMigration
    {
        public override void Up()
        {
            // The composite key lets each request and distribution pair appear only once, and
            // cascade deletes remove link rows whenever either parent row is deleted.
            CreateTable(
                "dbo.LabAndQCDistribution",
                c => new
                    {
                        UserRequestInfo_Id = c.Int(nullable: false),
                        QCDistribution_Id = c.Int(nullable: false),
                    })
                .PrimaryKey(t => new { t.UserRequestInfo_Id, t.QCDistribution_Id })
                .ForeignKey("dbo.UserRequestInfoes", t => t.UserRequestInfo_Id, cascadeDelete: true)
                .ForeignKey("dbo.QCDistributions", t => t.QCDistribution_Id, cascadeDelete: true)
                .Index(t => t.UserRequestInfo_Id)
                .Index(t => t.QCDistribution_Id);
            
            // Remark starts empty because Remarks values are dropped rather than copied.
            AddColumn("dbo.QCDistributions", "Remark", c => c.String());
            DropColumn("dbo.QCDistributions", "Remarks");
        }
        
        public override void Down()
        {
            AddColumn("dbo.QCDistributions", "Remarks", c => c.String());
            // Foreign keys and indexes go first so the table can then be dropped.
            DropForeignKey("dbo.LabAndQCDistribution", "QCDistribution_Id", "dbo.QCDistributions");
            DropForeignKey("dbo.LabAndQCDistribution", "UserRequestInfo_Id", "dbo.UserRequestInfoes");
            DropIndex("dbo.LabAndQCDistribution", new[] { "QCDistribution_Id" });
            DropIndex("dbo.LabAndQCDistribution", new[] { "UserRequestInfo_Id" });
            DropColumn("dbo.QCDistributions", "Remark");
            DropTable("dbo.LabAndQCDistribution");
        }
    }
}
