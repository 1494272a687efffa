/*
 * Renames the register table's lab column from LabInfo_Id to LabId and makes it required, and Down
 * undoes each step in reverse order.
 */
namespace peltaRia.Data.Migrations
{
    using System.Data.Entity.Migrations;
    
    public partial class updateQCDistributionRegisterInfo : DbMigration
    {
        public override void Up()
        {
            // The index is dropped before the rename and rebuilt afterwards; any existing row that
            // holds NULL in the column makes the non-nullable alter fail.
            DropIndex("dbo.QCDistributionRegisterInfoes", new[] { "LabInfo_Id" });
            RenameColumn(table: "dbo.QCDistributionRegisterInfoes", name: "LabInfo_Id", newName: "LabId");
            AlterColumn("dbo.QCDistributionRegisterInfoes", "LabId", c => c.Int(nullable: false));
            CreateIndex("dbo.QCDistributionRegisterInfoes", "LabId");
        }
        
        public override void Down()
        {
            DropIndex("dbo.QCDistributionRegisterInfoes", new[] { "LabId" });
            AlterColumn("dbo.QCDistributionRegisterInfoes", "LabId", c => c.Int());
            RenameColumn(table: "dbo.QCDistributionRegisterInfoes", name: "LabId", newName: "LabInfo_Id");
            CreateIndex("dbo.QCDistributionRegisterInfoes", "LabInfo_Id");
        }
    }
}
