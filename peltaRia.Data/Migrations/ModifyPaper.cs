/*
 * Entity Framework migration that turns dbo.EmileInfoes.SendOutDatetime into a required DateTime
 * column in Up and back into a string column in Down.
 */
namespace peltaRia.Data.Migrations
{
    using System;
    using System.Data.Entity.Migrations;
    
    public partial class ModifyPaper : DbMigration
    {
        public override void Up()
        {
            AlterColumn("dbo.EmileInfoes", "SendOutDatetime", c => c.DateTime(nullable: false));
        }
        
        public override void Down()
        {
            AlterColumn("dbo.EmileInfoes", "SendOutDatetime", c => c.String());
        }
    }
}
