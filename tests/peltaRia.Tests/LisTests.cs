/*
 * Calls LISHelper against the example lab-system tables, which LisDatabase.Create rebuilds before
 * each test from the LisConnectionString setting. Tests cover the fixed text encryption, flagging
 * of results against reference ranges, operator lookup by name, and the transfer of validated
 * results into TB_LABRESULT. Where a case needs different data, the seeded rows are changed
 * directly through SqlHelper.
 */
using System.Configuration;
using System.Linq;
using BatchService.Framework.Utility;
using LisExample;
using Newtonsoft.Json.Linq;
using Xunit;

namespace peltaRia.Tests
{
    /// <summary>
    /// LISHelper on the example's tables in MariaDB, which test.sh starts.
    /// </summary>
    public class LisTests
    {
        /// <summary>
        /// Read once for the class from the application settings.
        /// </summary>
        private static readonly string Lis = ConfigurationManager.AppSettings["LisConnectionString"];
        private readonly LISHelper helper = new LISHelper();

        public LisTests()
        {
            // The tables are rebuilt for each test, so inserts and updates made by one test do not
            // reach another.
            LisDatabase.Create(Lis);
        }

        [Fact]
        public void A_text_is_encrypted_as_the_lab_system_stores_it()
        {
            Assert.Equal("NMAHHNEJIK@E", LISHelper.EncryptString("admin"));
            // The empty string must map to the empty string.
            Assert.Equal("", LISHelper.EncryptString(""));
        }

        /// <summary>
        /// Each row gives item, result, age and expected flag, with sex fixed to M. The two ALT
        /// rows differ only in age (45 gives M, 8 gives H), so the range used depends on age.
        /// </summary>
        [Theory]
        [InlineData("GLU", "7.2", "", "H")]
        [InlineData("K", "3.1", "", "L")]
        [InlineData("ALT", "30", "45", "M")]
        [InlineData("ALT", "30", "8", "H")]
        public void A_result_is_flagged_against_its_reference_range(string item, string result, string age, string flag)
        {
            var json = JObject.Parse(helper.ExecuteItemQueryAction(Lis, LISHelper.ItemQueryActionType.GetCalcuatedItemProperty, "BC01", item, result, "M", age));
            Assert.Equal(flag, json["ResultFlag"].ToString());
        }

        [Fact]
        public void A_qualitative_result_is_not_flagged_against_a_numeric_range()
        {
            // A low limit is put on every range row. Treated as a number, the non-numeric result
            // would be checked against it; the expected M shows it is not flagged that way.
            SqlHelper.ExecuteNonQuery(Lis, System.Data.CommandType.Text, "UPDATE TB_ITEM_LIMITS SET LIMIT_LOW = @p0", "5");
            var json = JObject.Parse(helper.ExecuteItemQueryAction(Lis, LISHelper.ItemQueryActionType.GetCalcuatedItemProperty, "BC01", "ALT", "阴性", "M", "8"));
            Assert.Equal("M", json["ResultFlag"].ToString());
        }

        [Fact]
        public void An_operator_code_is_found_by_name()
        {
            // The operator name contains a single quote, and it must still be found.
            SqlHelper.ExecuteNonQuery(Lis, System.Data.CommandType.Text, "INSERT INTO TB_OPERATOR (OPERATOR_ID, OPERATE_NAME) VALUES (@p0, @p1)", "008", "O'Neil");
            Assert.Equal("007", helper.getOperatorCodeByName(Lis, "李医生"));
            Assert.Equal("008", helper.getOperatorCodeByName(Lis, "O'Neil"));
        }

        [Fact]
        public void Validated_results_are_transferred_once()
        {
            // Calling twice with the same arguments and once with 2 as the last argument must
            // leave only the three results of sample 1, once each.
            helper.TransferResultToLABRESULT(Lis, "BC01", "2017-03-01", "1");
            helper.TransferResultToLABRESULT(Lis, "BC01", "2017-03-01", "1");
            helper.TransferResultToLABRESULT(Lis, "BC01", "2017-03-01", "2");
            var rows = JArray.Parse(helper.ExecuteQueySQL(Lis, "SELECT sample_no, item_no, resultflag FROM TB_LABRESULT"));
            Assert.Equal(new[] { "1/GLU/H", "1/K/L", "1/ALT/M" }, rows.Select(r => r["sample_no"] + "/" + r["item_no"] + "/" + r["resultflag"]));
        }
    }
}
