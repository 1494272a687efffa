/*
 * Creates and removes the schema for accounts: tables for resources, roles and users, plus two
 * link tables that join roles to resources and users to roles. Up creates the three entity tables
 * first, then the link tables whose foreign keys point at them. Down undoes the same steps in
 * reverse order. Entity Framework knows this step by the Id and Target that the metadata half of
 * this partial class supplies.
 */
namespace peltaRia.Data.Migrations
{
    using System;
    using System.Data.Entity.Migrations;
    
    public partial class InitDatabaseAndBuildAccounts : DbMigration
    {
        /// <summary>
        /// The entity tables must exist before the link tables, because each foreign key needs the
        /// table it references to be there already.
        /// </summary>
        public override void Up()
        {
            // ClassifyId is a required int, but it gets no foreign key or index here.
            CreateTable(
                "dbo.ResourceInfoes",
                c => new
                    {
                        Id = c.Int(nullable: false, identity: true),
                        Name = c.String(),
                        Url = c.String(),
                        CreatedUserName = c.String(),
                        EditedUserName = c.String(),
                        ClassifyId = c.Int(nullable: false),
                    })
                .PrimaryKey(t => t.Id);
            
            CreateTable(
                "dbo.RoleInfoes",
                c => new
                    {
                        Id = c.Int(nullable: false, identity: true),
                        CNName = c.String(),
                        ENName = c.String(),
                        Describe = c.String(),
                    })
                .PrimaryKey(t => t.Id);
            
            // LockState and CreatedDateTime are non-nullable, so every insert must supply them;
            // the string columns accept null.
            CreateTable(
                "dbo.UserInfoes",
                c => new
                    {
                        Id = c.Int(nullable: false, identity: true),
                        UserName = c.String(),
                        Password = c.String(),
                        Salt = c.String(),
                        LockState = c.Int(nullable: false),
                        RealName = c.String(),
                        CreatedUserName = c.String(),
                        CreatedDateTime = c.DateTime(nullable: false),
                        EditedUserName = c.String(),
                    })
                .PrimaryKey(t => t.Id);
            
            // The composite key lets each role–resource pair appear only once. With cascadeDelete,
            // deleting a role or a resource also deletes its link rows.
            CreateTable(
                "dbo.RoleInfoResourceInfoes",
                c => new
                    {
                        RoleInfo_Id = c.Int(nullable: false),
                        ResourceInfo_Id = c.Int(nullable: false),
                    })
                .PrimaryKey(t => new { t.RoleInfo_Id, t.ResourceInfo_Id })
                .ForeignKey("dbo.RoleInfoes", t => t.RoleInfo_Id, cascadeDelete: true)
                .ForeignKey("dbo.ResourceInfoes", t => t.ResourceInfo_Id, cascadeDelete: true)
                .Index(t => t.RoleInfo_Id)
                .Index(t => t.ResourceInfo_Id);
            
            // This table works like the role–resource link table, so a user can hold many roles
            // and each pairing is stored once.
            CreateTable(
                "dbo.UserInfoRoleInfoes",
                c => new
                    {
                        UserInfo_Id = c.Int(nullable: false),
                        RoleInfo_Id = c.Int(nullable: false),
                    })
                .PrimaryKey(t => new { t.UserInfo_Id, t.RoleInfo_Id })
                .ForeignKey("dbo.UserInfoes", t => t.UserInfo_Id, cascadeDelete: true)
                .ForeignKey("dbo.RoleInfoes", t => t.RoleInfo_Id, cascadeDelete: true)
                .Index(t => t.UserInfo_Id)
                .Index(t => t.RoleInfo_Id);
            
        }
        
        /// <summary>
        /// Foreign keys and indexes are dropped before the link tables, and the link tables before
        /// the tables they reference. A table cannot be dropped while a foreign key still points at
        /// it.
        /// </summary>
        public override void Down()
        {
            DropForeignKey("dbo.UserInfoRoleInfoes", "RoleInfo_Id", "dbo.RoleInfoes");
            DropForeignKey("dbo.UserInfoRoleInfoes", "UserInfo_Id", "dbo.UserInfoes");
            DropForeignKey("dbo.RoleInfoResourceInfoes", "ResourceInfo_Id", "dbo.ResourceInfoes");
            DropForeignKey("dbo.RoleInfoResourceInfoes", "RoleInfo_Id", "dbo.RoleInfoes");
            DropIndex("dbo.UserInfoRoleInfoes", new[] { "RoleInfo_Id" });
            DropIndex("dbo.UserInfoRoleInfoes", new[] { "UserInfo_Id" });
            DropIndex("dbo.RoleInfoResourceInfoes", new[] { "ResourceInfo_Id" });
            DropIndex("dbo.RoleInfoResourceInfoes", new[] { "RoleInfo_Id" });
            DropTable("dbo.UserInfoRoleInfoes");
            DropTable("dbo.RoleInfoResourceInfoes");
            DropTable("dbo.UserInfoes");
            DropTable("dbo.RoleInfoes");
            DropTable("dbo.ResourceInfoes");
        }
    }
}
