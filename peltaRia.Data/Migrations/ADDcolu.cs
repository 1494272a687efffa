/*
 * Adds a nullable Remarks text column to UserRequestInfoes on Up and removes it, with its data, on
 * Down.
 */
namespace peltaRia.Data.Migrations
{
    using System;
    using System.Data.Entity.Migrations;
    
    public partial class ADDcolu : DbMigration
    {
        public override void Up()
        {
            AddColumn("dbo.UserRequestInfoes", "Remarks", c => c.String());
        }
        
        public override void Down()
        {
            DropColumn("dbo.UserRequestInfoes", "Remarks");
        }
    }
}
