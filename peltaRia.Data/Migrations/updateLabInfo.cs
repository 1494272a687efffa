/*
 * Adds an index on QCDistributionRegisterInfoes.LabId and a cascading foreign key to
 * UserRequestInfoes; Down removes the key before the index, the reverse of Up's order.
 */
namespace peltaRia.Data.Migrations
{
    using System.Data.Entity.Migrations;
    
    public partial class updateLabInfo : DbMigration
    {
        public override void Up()
        {
            CreateIndex("dbo.QCDistributionRegisterInfoes", "LabId");
            AddForeignKey("dbo.QCDistributionRegisterInfoes", "LabId", "dbo.UserRequestInfoes", "Id", cascadeDelete: true);
        }
        
        public override void Down()
        {
            DropForeignKey("dbo.QCDistributionRegisterInfoes", "LabId", "dbo.UserRequestInfoes");
            DropIndex("dbo.QCDistributionRegisterInfoes", new[] { "LabId" });
        }
    }
}
