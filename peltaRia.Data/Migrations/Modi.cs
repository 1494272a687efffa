/*
 * Entity Framework migration that replaces the string column DateTimes on dbo.Menus with a new
 * string column Title, and reverses this in Down.
 */
namespace peltaRia.Data.Migrations
{
    using System;
    using System.Data.Entity.Migrations;
    
    public partial class Modi : DbMigration
    {
        public override void Up()
        {
            AddColumn("dbo.Menus", "Title", c => c.String());
            // DateTimes values are dropped, not copied into Title.
            DropColumn("dbo.Menus", "DateTimes");
        }
        
        public override void Down()
        {
            AddColumn("dbo.Menus", "DateTimes", c => c.String());
            DropColumn("dbo.Menus", "Title");
        }
    }
}
