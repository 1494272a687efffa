/*
 * Adds a required Time column to Menus on Up, so existing rows need a value, and drops it on Down.
 */
namespace peltaRia.Data.Migrations
{
    using System;
    using System.Data.Entity.Migrations;
    
    public partial class time2 : DbMigration
    {
        public override void Up()
        {
            AddColumn("dbo.Menus", "Time", c => c.DateTime(nullable: false));
        }
        
        public override void Down()
        {
            DropColumn("dbo.Menus", "Time");
        }
    }
}
