namespace peltaRia.Data.Migrations
{
    using System.CodeDom.Compiler;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Resources;
    
    [GeneratedCode("EntityFramework.Migrations", "6.1.3-40302")]
    public sealed partial class CellNumber : IMigrationMetadata
    {
        private readonly ResourceManager Resources = new ResourceManager(typeof(CellNumber));
        
        string IMigrationMetadata.Id
        {
            get { return "201712250853303_CellNumber"; }
        }
        
        string IMigrationMetadata.Source
        {
            get { return Resources.GetString("Source"); }
        }
        
        string IMigrationMetadata.Target
        {
            get { return Resources.GetString("Target"); }
        }
    }
}
