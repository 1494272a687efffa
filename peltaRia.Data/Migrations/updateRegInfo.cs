namespace peltaRia.Data.Migrations
{
    using System;
    using System.CodeDom.Compiler;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Resources;
    
    [GeneratedCode("EntityFramework.Migrations", "6.1.3-40302")]
    public sealed class updateRegInfo : DbMigration, IMigrationMetadata
    {
        private readonly ResourceManager Resources = new ResourceManager(typeof(updateRegInfo));
        
        string IMigrationMetadata.Id
        {
            get { return "201702060708452_updateRegInfo"; }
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
            AddColumn("dbo.QCDistributionRegisterInfoes", "AnswerJSON", c => c.String());
        }
        
        public override void Down()
        {
            DropColumn("dbo.QCDistributionRegisterInfoes", "AnswerJSON");
        }
    }
}
