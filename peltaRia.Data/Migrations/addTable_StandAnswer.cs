/*
 * Creates the StandAnswerInfoes table, linked to QCDistributions, when applied, and removes it
 * when rolled back. Up builds the table with an identity key, a foreign key and an index on that
 * key column. Down undoes those steps in the reverse order.
 */
namespace peltaRia.Data.Migrations
{
    using System;
    using System.Data.Entity.Migrations;
    
    public partial class addTable_StandAnswer : DbMigration
    {
        public override void Up()
        {
            // Every int and boolean column is non-nullable, so each insert must supply a value for
            // it. Only StandAnswerBarcode, Finish and OperateDate may be null. Because of the
            // cascade delete, removing a QCDistributions row also deletes the StandAnswerInfoes
            // rows that refer to it.
            CreateTable(
                "dbo.StandAnswerInfoes",
                c => new
                    {
                        Id = c.Int(nullable: false, identity: true),
                        StandAnswerBarcode = c.String(),
                        AnchorA = c.Boolean(nullable: false),
                        AnchorB = c.Boolean(nullable: false),
                        AnchorC = c.Boolean(nullable: false),
                        AnchorD = c.Boolean(nullable: false),
                        Finish = c.DateTime(),
                        Weight = c.Int(nullable: false),
                        OperateDate = c.DateTime(),
                        NormOutput = c.Boolean(nullable: false),
                        a1 = c.Int(nullable: false),
                        a2 = c.Int(nullable: false),
                        a3 = c.Int(nullable: false),
                        a4 = c.Int(nullable: false),
                        b1 = c.Int(nullable: false),
                        b2 = c.Int(nullable: false),
                        b3 = c.Int(nullable: false),
                        b4 = c.Int(nullable: false),
                        c1 = c.Int(nullable: false),
                        c2 = c.Int(nullable: false),
                        d1 = c.Int(nullable: false),
                        d2 = c.Int(nullable: false),
                        QCDistInfoId = c.Int(nullable: false),
                    })
                .PrimaryKey(t => t.Id)
                .ForeignKey("dbo.QCDistributions", t => t.QCDistInfoId, cascadeDelete: true)
                .Index(t => t.QCDistInfoId);
            
        }
        
        public override void Down()
        {
            // The steps mirror Up in reverse: first the constraint on QCDistInfoId, then its
            // index, then the table itself.
            DropForeignKey("dbo.StandAnswerInfoes", "QCDistInfoId", "dbo.QCDistributions");
            DropIndex("dbo.StandAnswerInfoes", new[] { "QCDistInfoId" });
            DropTable("dbo.StandAnswerInfoes");
        }
    }
}
