/*
 * Creates the QCDistributions table on Up and drops it, with all its rows, on Down.
 */
namespace peltaRia.Data.Migrations
{
    using System;
    using System.Data.Entity.Migrations;
    
    public partial class addQCDistributionTable : DbMigration
    {
        public override void Up()
        {
            // Id is an identity primary key; CreateTime and UpdateTime are required, while UserId
            // and Dist are nullable strings with no length limit.
            CreateTable(
                "dbo.QCDistributions",
                c => new
                    {
                        Id = c.Int(nullable: false, identity: true),
                        UserId = c.String(),
                        CreateTime = c.DateTime(nullable: false),
                        UpdateTime = c.DateTime(nullable: false),
                        Dist = c.String(),
                    })
                .PrimaryKey(t => t.Id);
            
        }
        
        public override void Down()
        {
            DropTable("dbo.QCDistributions");
        }
    }
}
