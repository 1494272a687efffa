/*
 * Creates the EmileInfoes table on Up and drops it on Down, so the two must stay exact inverses.
 */
namespace peltaRia.Data.Migrations
{
    using System;
    using System.Data.Entity.Migrations;
    
    public partial class ADDEmile : DbMigration
    {
        public override void Up()
        {
            // Only Id and Status are non-nullable; Id is an identity column used as the primary
            // key, and every text column is a nullable string with no length limit.
            CreateTable(
                "dbo.EmileInfoes",
                c => new
                    {
                        Id = c.Int(nullable: false, identity: true),
                        Status = c.Int(nullable: false),
                        Recipients = c.String(),
                        RecipientCC = c.String(),
                        Title = c.String(),
                        Content = c.String(),
                        Path = c.String(),
                        FileNamesOri = c.String(),
                        FileNames = c.String(),
                        Tag = c.String(),
                    })
                .PrimaryKey(t => t.Id);
            
        }
        
        public override void Down()
        {
            DropTable("dbo.EmileInfoes");
        }
    }
}
