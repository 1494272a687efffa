/*
 * Runs a fixed script against a freshly seeded lab database. It reads the LisConnectionString
 * appSetting, rebuilds the tables with LisDatabase.Create, then calls LISHelper methods one after
 * another and writes each label and returned text to the console. The order matters, since some
 * calls change data that later calls read.
 */
using System;
using System.Configuration;
using BatchService.Framework.Utility;
using Newtonsoft.Json.Linq;

namespace LisExample
{
    /// <summary>
    /// Creates the LIS tables in MariaDB, runs LISHelper's calls on them and prints what they
    /// return.
    /// </summary>
    public static class Program
    {
        public static void Main()
        {
            var lis = ConfigurationManager.AppSettings["LisConnectionString"];
            // Seeding first makes every run start from the same rows, so the output is comparable
            // between runs.
            LisDatabase.Create(lis);
            var helper = new LISHelper();
            Print("EncryptString(\"admin\")", LISHelper.EncryptString("admin"));
            Print("GetDicInfo(TB_CODE_INFO, DP)", helper.GetDicInfo(lis, LISHelper.DicType.TB_CODE_INFO, new JObject { { "CODE_KIND", "DP" } }));
            Print("GetDicInfo(TB_OPERATOR)", helper.GetDicInfo(lis, LISHelper.DicType.TB_OPERATOR, new JObject()));
            Print("Sample 1", helper.ExecuteSampleQueryAction(lis, LISHelper.SampleQueryActionType.SampleInfo, "BC01", "2017-03-01", "1"));
            Print("Results of sample 1", helper.ExecuteSampleQueryAction(lis, LISHelper.SampleQueryActionType.ResultInfo, "BC01", "2017-03-01", "1"));
            Print("GetAlarmSamplesBySampleDate", helper.GetAlarmSamplesBySampleDate(lis, "2017-03-01", null));
            // Runs before GetAlarmTestItem so that this call reads the data as left by the update.
            helper.UpdateAlarmSampleState(lis, "2017-03-01", "BC01", "1", "1");
            Print("GetAlarmTestItem after UpdateAlarmSampleState", helper.GetAlarmTestItem(lis, "2017-03-01", "BC01", "1", "GLU"));
            // The labels give the seeded ranges: GLU 7.2 is above 3.9-6.1, and K 3.1 is below
            // 3.5-5.5.
            Print("GLU 7.2 (3.9-6.1)", helper.ExecuteItemQueryAction(lis, LISHelper.ItemQueryActionType.GetCalcuatedItemProperty, "BC01", "GLU", "7.2"));
            Print("K 3.1 (3.5-5.5)", helper.ExecuteItemQueryAction(lis, LISHelper.ItemQueryActionType.GetCalcuatedItemProperty, "BC01", "K", "3.1"));
            // The same ALT value at ages 45 and 8; only age 8 falls within the seeded limit row
            // for ages 0 to 12.
            Print("ALT 30, age 45 (0-40)", helper.ExecuteItemQueryAction(lis, LISHelper.ItemQueryActionType.GetCalcuatedItemProperty, "BC01", "ALT", "30", "M", "45"));
            Print("ALT 30, age 8 (0-25)", helper.ExecuteItemQueryAction(lis, LISHelper.ItemQueryActionType.GetCalcuatedItemProperty, "BC01", "ALT", "30", "F", "8"));
            Print("GetTestItemesByFeeItemCode(F100)", helper.GetTestItemesByFeeItemCode(lis, "BC01", "F100"));
            // Called twice on the same sample before the query, so the printed TB_LABRESULT rows
            // show what a repeated transfer leaves.
            helper.TransferResultToLABRESULT(lis, "BC01", "2017-03-01", "1");
            helper.TransferResultToLABRESULT(lis, "BC01", "2017-03-01", "1");
            Print("TB_LABRESULT after two transfers", helper.ExecuteQueySQL(lis, "SELECT item_no, result, unit, resultflag, ref FROM TB_LABRESULT ORDER BY print_order"));
            Print("UpdateSentFlag(Sended)", helper.UpdateSentFlag(lis, LISHelper.UpdateActionType.Sended, "BC01", "2017-03-01", "1", "sent").ToString());
            Print("getOperatorCodeByName(李医生)", helper.getOperatorCodeByName(lis, "李医生"));
        }

        /// <summary>
        /// Prints the call's label, then its result indented by two spaces.
        /// </summary>
        private static void Print(string call, string result)
        {
            Console.WriteLine(call + ":");
            Console.WriteLine("  " + result);
        }
    }
}
