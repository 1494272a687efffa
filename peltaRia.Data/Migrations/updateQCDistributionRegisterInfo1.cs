/*
 * Re-creates both foreign keys of the register table, with cascade delete in Up and without it in
 * Down; a key's delete rule cannot be changed in place, so each key is dropped and added again.
 */
namespace peltaRia.Data.Migrations
{
    using System.Data.Entity.Migrations;
    
    public partial class updateQCDistributionRegisterInfo1 : DbMigration
    {
        public override void Up()
        {
            DropForeignKey("dbo.QCDistributionRegisterInfoes", "QCDistributionId", "dbo.QCDistributions");
            DropForeignKey("dbo.QCDistributionRegisterInfoes", "LabId", "dbo.UserRequestInfoes");
            AddForeignKey("dbo.QCDistributionRegisterInfoes", "QCDistributionId", "dbo.QCDistributions", "Id", cascadeDelete: true);
            AddForeignKey("dbo.QCDistributionRegisterInfoes", "LabId", "dbo.UserRequestInfoes", "Id", cascadeDelete: true);
        }
        
        public override void Down()
        {
            DropForeignKey("dbo.QCDistributionRegisterInfoes", "LabId", "dbo.UserRequestInfoes");
            DropForeignKey("dbo.QCDistributionRegisterInfoes", "QCDistributionId", "dbo.QCDistributions");
            // Without cascade, the database rejects deleting a QCDistributions or
            // UserRequestInfoes row that register rows still reference.
            AddForeignKey("dbo.QCDistributionRegisterInfoes", "LabId", "dbo.UserRequestInfoes", "Id");
            AddForeignKey("dbo.QCDistributionRegisterInfoes", "QCDistributionId", "dbo.QCDistributions", "Id");
        }
    }
}
