/*
 * Replaces the many-to-many link table between UserRequestInfoes and QCDistributions with a
 * QCDistributionRegisterInfoes table, where each row points at one QCDistributions row and
 * optionally at one UserRequestInfoes row. Neither direction copies rows between the two tables,
 * so Down rebuilds the link table empty.
 */
namespace peltaRia.Data.Migrations
{
    using System;
    using System.Data.Entity.Migrations;
    
    public partial class addQCDistributionRegisterInfo : DbMigration
    {
        /// <summary>
        /// The link table's foreign keys and indexes are removed one by one before the table is
        /// dropped, so Down can restore each one with a matching call.
        /// </summary>
        public override void Up()
        {
            DropForeignKey("dbo.LabAndQCDistribution", "UserRequestInfo_Id", "dbo.UserRequestInfoes");
            DropForeignKey("dbo.LabAndQCDistribution", "QCDistribution_Id", "dbo.QCDistributions");
            DropIndex("dbo.LabAndQCDistribution", new[] { "UserRequestInfo_Id" });
            DropIndex("dbo.LabAndQCDistribution", new[] { "QCDistribution_Id" });
            // QCDistributionId is required and LabInfo_Id is nullable, so a register row can exist
            // without a lab; each key gets its own index.
            CreateTable(
                "dbo.QCDistributionRegisterInfoes",
                c => new
                    {
                        Id = c.Int(nullable: false, identity: true),
                        IsAck = c.Boolean(nullable: false),
                        AckId = c.Int(nullable: false),
                        QCDistributionId = c.Int(nullable: false),
                        StatusCode = c.String(),
                        Message = c.Boolean(nullable: false),
                        Timestamp = c.String(),
                        InstrumentCode = c.String(),
                        ExpirationDate = c.String(),
                        Request = c.String(),
                        RegisterDate = c.DateTime(nullable: false),
                        LabInfo_Id = c.Int(),
                    })
                .PrimaryKey(t => t.Id)
                .ForeignKey("dbo.UserRequestInfoes", t => t.LabInfo_Id)
                .ForeignKey("dbo.QCDistributions", t => t.QCDistributionId)
                .Index(t => t.QCDistributionId)
                .Index(t => t.LabInfo_Id);
            
            DropTable("dbo.LabAndQCDistribution");
        }
        
        public override void Down()
        {
            // The link table comes back first with a composite primary key, so each user request
            // and QC distribution pair can appear only once.
            CreateTable(
                "dbo.LabAndQCDistribution",
                c => new
                    {
                        UserRequestInfo_Id = c.Int(nullable: false),
                        QCDistribution_Id = c.Int(nullable: false),
                    })
                .PrimaryKey(t => new { t.UserRequestInfo_Id, t.QCDistribution_Id });
            
            DropForeignKey("dbo.QCDistributionRegisterInfoes", "QCDistributionId", "dbo.QCDistributions");
            DropForeignKey("dbo.QCDistributionRegisterInfoes", "LabInfo_Id", "dbo.UserRequestInfoes");
            DropIndex("dbo.QCDistributionRegisterInfoes", new[] { "LabInfo_Id" });
            DropIndex("dbo.QCDistributionRegisterInfoes", new[] { "QCDistributionId" });
            DropTable("dbo.QCDistributionRegisterInfoes");
            CreateIndex("dbo.LabAndQCDistribution", "QCDistribution_Id");
            CreateIndex("dbo.LabAndQCDistribution", "UserRequestInfo_Id");
            // Cascade delete means that deleting a QCDistributions or UserRequestInfoes row also
            // deletes its link rows.
            AddForeignKey("dbo.LabAndQCDistribution", "QCDistribution_Id", "dbo.QCDistributions", "Id", cascadeDelete: true);
            AddForeignKey("dbo.LabAndQCDistribution", "UserRequestInfo_Id", "dbo.UserRequestInfoes", "Id", cascadeDelete: true);
        }
    }
}
