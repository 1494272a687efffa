namespace peltaRia.Data.Migrations
{
    using System;
    using System.CodeDom.Compiler;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Resources;
    
    [GeneratedCode("EntityFramework.Migrations", "6.1.3-40302")]
    public sealed class updateQCDistInfo : DbMigration, IMigrationMetadata
    {
        private readonly ResourceManager Resources = new ResourceManager(typeof(updateQCDistInfo));
        
        string IMigrationMetadata.Id
        {
            get { return "201702020923097_updateQCDistInfo"; }
        }
        
        string IMigrationMetadata.Source
        {
            get { return null; }
        }
        
        string IMigrationMetadata.Target
        {
            get { return Resources.GetString("Target"); }
        }
        
        public override void Up()
        {
            AddColumn("dbo.QCDistributionRegisterInfoes", "IsModified", c => c.Boolean(nullable: false));
            AddColumn("dbo.QCDistributionRegisterInfoes", "IsSubmit", c => c.Boolean(nullable: false));
        }
        
        public override void Down()
        {
            DropColumn("dbo.QCDistributionRegisterInfoes", "IsSubmit");
            DropColumn("dbo.QCDistributionRegisterInfoes", "IsModified");
        }
    }
}
