/*
 * Adds five columns to UserRequestInfoes on Up and drops the same five on Down.
 */
namespace peltaRia.Data.Migrations
{
    using System;
    using System.Data.Entity.Migrations;
    
    public partial class ADDcolumn : DbMigration
    {
        public override void Up()
        {
            // UpdateTime and State are non-nullable, so rows already in the table must receive a
            // value when these columns are added.
            AddColumn("dbo.UserRequestInfoes", "UpdateTime", c => c.DateTime(nullable: false));
            AddColumn("dbo.UserRequestInfoes", "State", c => c.Int(nullable: false));
            AddColumn("dbo.UserRequestInfoes", "LabCode", c => c.String());
            AddColumn("dbo.UserRequestInfoes", "LabLoginName", c => c.String());
            AddColumn("dbo.UserRequestInfoes", "LabPassword", c => c.String());
        }
        
        public override void Down()
        {
            // Drops in the reverse order of Up; any data stored in these columns is lost.
            DropColumn("dbo.UserRequestInfoes", "LabPassword");
            DropColumn("dbo.UserRequestInfoes", "LabLoginName");
            DropColumn("dbo.UserRequestInfoes", "LabCode");
            DropColumn("dbo.UserRequestInfoes", "State");
            DropColumn("dbo.UserRequestInfoes", "UpdateTime");
        }
    }
}
