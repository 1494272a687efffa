/*
 * Wraps the laboratory database tables used by the batch service behind methods that build SQL,
 * run it through SqlHelper and return the rows as JSON text, using Newtonsoft's DataTableConverter
 * for tables. Each call passes its values in the order of the @p0, @p1 and later placeholders.
 * Enums choose which query or update a method runs. Several readers return an empty string when no
 * rows come back, so callers test the length before deserializing. TransferResultToLABRESULT
 * chains the others: it reads the instrument kind and the validated results, gets reference ranges
 * and high/low flags through ExecuteItemQueryAction, and rewrites the report tables.
 * UpdateSentFlag writes the send states that the UnSendSampleInfo query later filters on.
 */
using System;
using System.Linq;
using System.Text;
using System.Data;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;

namespace BatchService.Framework.Utility
{
    /// <summary>
    /// Holds no fields, so nothing is kept between calls; every database method takes the
    /// connection string as its first argument.
    /// </summary>
    public class LISHelper
    {
        #region 静态函数
        /// <summary>
        /// Encodes text in two passes and returns 2*(n+1) characters for input of length n, or an
        /// empty string for empty input.
        /// </summary>
        public static String EncryptString(String sourceText)
        {
            string EncryptionString = "";
            // modulus carries the high part of each character's product with 13 into the next
            // character, so the first pass works like a multiply with carry across the string.
            long modulus, result;
            long length = sourceText.Length;
            long ascNumber;
            modulus = 0;
            result = 0;
            EncryptionString = "";

            for (int i = 0; i < length; i++)
            {
                ascNumber = sourceText[i];
                // Example: 'A' is 65; 65*13=845, 845%256=77, plus carry 0, gives char 77, and
                // 845/256=3 becomes the carry for the next character.
                result = (ascNumber * 13) % 256 + modulus;
                EncryptionString += ((char)result).ToString();
                modulus = (ascNumber * 13) / 256;
            }
            // The final carry is appended as one extra character, so the first pass yields n+1
            // characters; for "A" these are chars 77 and 3.
            EncryptionString += ((char)modulus).ToString();
            sourceText = EncryptionString;
            length = sourceText.Length;
            modulus = 0; result = 0;
            EncryptionString = "";
            // The second pass splits each character code by 16 into a quotient and a remainder and
            // adds 64 to each, so every code becomes two characters; chars 77 and 3 become "DM"
            // and "@C", which gives "DM@C".
            for (int i = 0; i < length; i++)
            {
                ascNumber = sourceText[i];
                result = ascNumber / 16 + 64;
                EncryptionString += ((char)result).ToString();
                result = ascNumber % 16 + 64;
                EncryptionString += ((char)result).ToString();
            }
            // Empty input leaves only the carry char 0, which encodes to "@@"; that case is mapped
            // back to an empty string.
            if (EncryptionString == "@@")
            {
                EncryptionString = "";
            }
            return EncryptionString;
        }
        #endregion

        #region 公共检验函数
        /// <summary>
        /// Dictionary tables that GetDicInfo can read; each member selects one SELECT statement.
        /// </summary>
        public enum DicType
        {
            TB_INSTRUMENT_LIST,
            TB_OPERATOR,
            TB_CODE_INFO
        }

        /// <summary>
        /// Selects the query that ExecuteSampleQueryAction runs. Most members filter on sample
        /// date, instrument and sample number; UnSendSampleInfo, CanceledSampleInfo and
        /// TB_INSTRUMENT_LIST use fewer of these.
        /// </summary>
        public enum SampleQueryActionType
        {
            SampleInfo,
            ResultInfo,
            ValidatedReulstInfo_TB_LABRESULT,
            ValidatedReulstInfo_TB_LABRESULTXJ,
            ValidatedResultInfo_TB_CURRENT_ITEM_RESULT,
            ValidatedResultInfo_BACT,
            SampleInfoAndResultInfo,
            SampleFee,
            UnSendSampleInfo,
            CanceledSampleInfo,
            TB_INSTRUMENT_LIST
        }

        /// <summary>
        /// Send states that UpdateSentFlag writes as sendflag 1, 2 and -1.
        /// </summary>
        public enum UpdateActionType
        {
            Sending,
            Sended,
            SendError
        }

        /// <summary>
        /// Selects the work ExecuteItemQueryAction does: return the raw item property rows, or
        /// compute one reference range and result flag.
        /// </summary>
        public enum ItemQueryActionType
        {
            TB_ITEM_PROPERTY,
            GetCalcuatedItemProperty
        }

        /// <summary>
        /// Returns the TB_REPORTLIMIT rows for one sample item. Unlike GetDicInfo, an empty table
        /// is still serialized and not turned into an empty string.
        /// </summary>
        public string GetAlarmTestItem(string lisconnString, string sampleDate, string instrument, string sampleno, string itemCode)
        {
            string sql = "SELECT a.* FROM TB_REPORTLIMIT a WHERE a.sample_date=@p0 and a.instrument=@p1 and a.sample_no=@p2 and a.item_code=@p3";
            DataSet ds = SqlHelper.ExecuteDataset(lisconnString, CommandType.Text, sql, sampleDate, instrument, sampleno, itemCode);
            return JsonConvert.SerializeObject(ds.Tables[0], new Newtonsoft.Json.Converters.DataTableConverter());
        }

        //读取历史检验数据用于检验规则运算
        public string GetAlarmSamplesBySampleDate(string lisConnString, string sampleDate, string sendflag)
        {
            // Joins each TB_REPORTLIMIT row from the given date onward with its sample's
            // validation data and with the department name looked up under code kind 'DP'.
            string sql = "SELECT a.*,b.FIRST_VALIDATE_DATE,b.PATIENT_TYPE,b.VALIDATE_DOCTOR,rtrim(c.code_info) as 'dept' FROM TB_REPORTLIMIT a " +
                " left join tb_current_sample_info b on a.sample_date=b.sample_date and a.sample_no=b.sample_no and a.instrument=b.instrument " +
                " left join tb_code_info c on b.department=c.code_name and code_kind='DP' WHERE a.sample_date>=@p0";
            // A null sendflag selects rows with no flag or with flag '9'; any other value selects
            // only rows with exactly that flag. sendflag is passed as the second value in both
            // cases, even though the null branch's SQL has no @p1.
            if (sendflag == null)
            {
                sql += " and (a.sendflag is null or a.sendflag='9')";
            }
            else
            {
                sql += " and a.sendflag = @p1";
            }
            // Ordering by date, instrument, sample and item keeps each sample's rows next to each
            // other in the returned array.
            sql += " ORDER BY a.sample_date,a.instrument, a.sample_no,a.item_code";
            DataSet ds = SqlHelper.ExecuteDataset(lisConnString, CommandType.Text, sql, sampleDate, sendflag);
            return JsonConvert.SerializeObject(ds.Tables[0], new Newtonsoft.Json.Converters.DataTableConverter());
        }

        /// <summary>
        /// Sets sendflag on every TB_REPORTLIMIT row of the sample, across all of its items,
        /// because item_code is not in the filter.
        /// </summary>
        public void UpdateAlarmSampleState(string lisConnString, string sampledate, string instrument, string sampleno, string sendflag)
        {
            string sql = "update TB_REPORTLIMIT set sendflag=@p0 where sample_date=@p1 and instrument=@p2 and sample_no=@p3";
            SqlHelper.ExecuteNonQuery(lisConnString, CommandType.Text, sql, sendflag, sampledate, instrument, sampleno);
        }

        //返回字典信息
        public string GetDicInfo(string lisConnString, LISHelper.DicType dicType, JObject paraJson)
        {
            string sql = "";
            // value is the only bound argument (@p0); it stays null for TB_OPERATOR, whose SQL has
            // no placeholder.
            string value = null;
            switch (dicType)
            {
                case LISHelper.DicType.TB_OPERATOR:
                    sql = string.Format(@"SELECT OPERATOR_ID, OPERATE_NAME, VALIDATE_FLAG, PASSWORD, SHORTNAME, ROLE, DEPARTMENT, REFRESH_FLAG, LAST_MODIFIED, updatetime FROM dbo.TB_OPERATOR");
                    break;
                case LISHelper.DicType.TB_INSTRUMENT_LIST:
                    // An empty paraJson lists all instruments. Otherwise the "Instrument" property
                    // must be present, because a missing key gives null and ToString is then
                    // called on it.
                    if (paraJson.Count == 0)
                    {
                        sql = string.Format(@"SELECT * FROM dbo.TB_INSTRUMENT_LIST");
                    }
                    else
                    {
                        sql = @"SELECT * FROM dbo.TB_INSTRUMENT_LIST where INSTRUMENT_CODE=@p0";
                        value = paraJson["Instrument"].ToString();
                    }
                    break;
                case LISHelper.DicType.TB_CODE_INFO:
                    sql = "SELECT * FROM TB_CODE_INFO where CODE_KIND=@p0 order by CODE_NAME";
                    // Returns the rows of the requested code kind, sorted by CODE_NAME.
                    value = StringHelper.GetString(paraJson["CODE_KIND"]);
                    break;
                default:
                    break;
            }
            DataTable table = SqlHelper.ExecuteDataset(lisConnString, CommandType.Text, sql, value).Tables[0];
            // No rows gives an empty string and not a JSON array, so callers can test the length
            // before deserializing.
            if (table.Rows.Count == 0)
            {
                return "";
            }
            return JsonConvert.SerializeObject(table, new Newtonsoft.Json.Converters.DataTableConverter());
        }

        public string ExecuteSampleQueryAction(string lisConnString, LISHelper.SampleQueryActionType queryActionType,
                                                string instrument = "", string sampleDate = "", string sampleNo = "", int topNumber = 0)
        {
            string sql = "";
            string topClause = "";

            switch (queryActionType)
            {
                case LISHelper.SampleQueryActionType.SampleInfo:
                    sql = @"SELECT * FROM TB_CURRENT_SAMPLE_INFO a " +
                        " INNER JOIN TB_INSTRUMENT_LIST b ON a.INSTRUMENT=b.INSTRUMENT_CODE" +
                        " WHERE a.SAMPLE_DATE=@p0 AND a.INSTRUMENT=@p1 AND a.SAMPLE_NO=@p2";
                    break;
                case LISHelper.SampleQueryActionType.SampleInfoAndResultInfo:
                    sql = @"SELECT * FROM TB_CURRENT_SAMPLE_INFO a" +
                        " INNER JOIN TB_CURRENT_ITEM_RESULT b " +
                        " ON a.SAMPLE_DATE=b.SAMPLE_DATE AND a.INSTRUMENT=b.INSTRUMENT AND a.SAMPLE_NO=b.SAMPLE_NO" +
                        " WHERE a.SAMPLE_DATE=@p0 AND a.INSTRUMENT=@p1 AND a.SAMPLE_NO=@p2";
                    break;

                case LISHelper.SampleQueryActionType.ResultInfo:
                    sql = @"SELECT * FROM TB_CURRENT_ITEM_RESULT a" +
        " WHERE a.SAMPLE_DATE=@p0 AND a.INSTRUMENT=@p1 AND a.SAMPLE_NO=@p2";
                    break;
                case LISHelper.SampleQueryActionType.ValidatedResultInfo_TB_CURRENT_ITEM_RESULT:
                    // Returns only samples with VALIDATE_FLAG '2' and items with print_type '1',
                    // in REPORT_SEQ order; TransferResultToLABRESULT uses this query to fill
                    // TB_LABRESULT.
                    sql = @"SELECT * FROM TB_CURRENT_SAMPLE_INFO a " +
        " INNER JOIN TB_CURRENT_ITEM_RESULT b ON a.SAMPLE_DATE=b.SAMPLE_DATE" +
        " INNER JOIN TB_ITEM_PROPERTY c ON b.INSTRUMENT=c.INSTRUMENT and b.ITEM_CODE=c.ITEM_CODE " +
        " AND a.INSTRUMENT=b.INSTRUMENT AND a.SAMPLE_NO=b.SAMPLE_NO " +
        " WHERE a.VALIDATE_FLAG='2' and a.SAMPLE_DATE=@p0 AND a.INSTRUMENT=@p1 " +
        " AND a.SAMPLE_NO=@p2 and c.print_type='1' order by c.REPORT_SEQ";
                    break;

                case LISHelper.SampleQueryActionType.ValidatedReulstInfo_TB_LABRESULT:
                    // Adds IS_COUNT and FORMULA from the item properties to each validated
                    // TB_LABRESULT row, matching item_no against ITEM_CODE.
                    sql = @"SELECT b.*,c.IS_COUNT,c.FORMULA FROM TB_CURRENT_SAMPLE_INFO a " +
        " INNER JOIN TB_LABRESULT b ON a.SAMPLE_DATE=b.SAMPLE_DATE " +
        " AND a.INSTRUMENT=b.INSTRUMENT AND a.SAMPLE_NO=b.SAMPLE_NO " +
        " INNER JOIN TB_ITEM_PROPERTY c on b.instrument=c.INSTRUMENT and b.item_no=c.ITEM_CODE " +
        " WHERE left(a.instrument,3)<>'@#@' and a.VALIDATE_FLAG='2' and a.SAMPLE_DATE=@p0 AND a.INSTRUMENT=@p1 " +
        " AND a.SAMPLE_NO=@p2";
                    break;
                case LISHelper.SampleQueryActionType.ValidatedReulstInfo_TB_LABRESULTXJ:
                    sql = @"SELECT b.* FROM TB_CURRENT_SAMPLE_INFO a " +
        " INNER JOIN TB_LABRESULTXJ b ON a.SAMPLE_DATE=b.SAMPLE_DATE " +
        " AND a.INSTRUMENT=b.INSTRUMENT AND a.SAMPLE_NO=b.SAMPLE_NO " +
        " WHERE a.VALIDATE_FLAG='2' and a.SAMPLE_DATE=@p0 AND a.INSTRUMENT=@p1 " +
        " AND a.SAMPLE_NO=@p2";
                    break;
                case LISHelper.SampleQueryActionType.SampleFee:
                    sql = @"SELECT a.* FROM TB_CURRENT_SAMPLE_FEE a " +
                        " WHERE a.SAMPLE_DATE=@p0 AND a.INSTRUMENT=@p1 AND a.SAMPLE_NO=@p2";
                    break;
                case LISHelper.SampleQueryActionType.UnSendSampleInfo:
                    // SQL Server allows ORDER BY in a derived table only together with TOP.
                    topClause = " top 100 percent";
                    // A positive topNumber limits each of the first two blocks to that many rows;
                    // otherwise "top 100 percent" keeps every row and still allows ORDER BY.
                    // Example: topNumber 20 gives at most 20 + 20 + 1 rows.
                    if (topNumber > 0)
                    {
                        topClause = " top " + topNumber.ToString();
                    }
                    // Three blocks are joined with UNION ALL, each holding validated samples from
                    // the last 30 days that have a barcode: samples never sent (SendFlag null or
                    // 0), samples with SendFlag 99, and the one sample with a negative SendFlag
                    // and the oldest sendtime, such as the -1 that UpdateSentFlag writes on
                    // SendError. Samples marked 1 or 2 fall into none of the blocks.
                    sql = string.Format(@"select * from (SELECT {0} a.*,b.INSTRUMENT_KIND,b.INSTRUMENT_NAME FROM TB_CURRENT_SAMPLE_INFO a " +
                        " INNER JOIN TB_INSTRUMENT_LIST b ON a.INSTRUMENT=b.INSTRUMENT_CODE" +
        " WHERE 1=1 " +
        " AND a.VALIDATE_FLAG='2' AND (a.SendFlag IS NULL OR a.SendFlag=0) and " +
        " (a.BARCODE is not null and a.BARCODE<>'') and a.SAMPLE_DATE>=getdate()-30 order by a.sample_date desc,a.first_validate_date asc) aa union all" +
        " select * from (SELECT {0} a.*,b.INSTRUMENT_KIND,b.INSTRUMENT_NAME FROM TB_CURRENT_SAMPLE_INFO a " +
                        " INNER JOIN TB_INSTRUMENT_LIST b ON a.INSTRUMENT=b.INSTRUMENT_CODE" +
        " WHERE 1=1 " +
        " AND a.VALIDATE_FLAG='2' AND a.SendFlag =99 and " +
        " (a.BARCODE is not null and a.BARCODE<>'') and a.SAMPLE_DATE>=getdate()-30 order by a.sample_date desc,a.first_validate_date asc) bb union all" +
        " select * from (SELECT top 1 a.*,b.INSTRUMENT_KIND,b.INSTRUMENT_NAME FROM TB_CURRENT_SAMPLE_INFO a " +
        " INNER JOIN TB_INSTRUMENT_LIST b ON a.INSTRUMENT=b.INSTRUMENT_CODE" +
        " WHERE 1=1 " +
        " AND a.VALIDATE_FLAG='2' AND a.SendFlag<0 and " +
        " (a.BARCODE is not null and a.BARCODE<>'') and a.SAMPLE_DATE>=getdate()-30 order by a.sample_date desc,a.sendtime asc) cc ", topClause, sampleDate, DateTime.Today.AddDays(-3));
                    break;
                case LISHelper.SampleQueryActionType.CanceledSampleInfo:
                    // With topNumber 0 the clause stays empty and every matching row is returned.
                    if (topNumber > 0)
                    {
                        topClause = " top " + topNumber.ToString();
                    }
                    // Lists samples on the given date that have VALIDATE_FLAG '1', SendFlag -2 and
                    // a non-empty ORDER_NO, together with the instrument kind and name.
                    sql = string.Format(@"SELECT {0} a.*,b.INSTRUMENT_KIND,b.INSTRUMENT_NAME FROM TB_CURRENT_SAMPLE_INFO a" +
                        " INNER JOIN TB_INSTRUMENT_LIST b ON a.INSTRUMENT=b.INSTRUMENT_CODE  " +
        " WHERE a.SAMPLE_DATE=@p0 " +
        " AND a.VALIDATE_FLAG='1' AND (a.SendFlag =-2) and " +
        " (a.ORDER_NO is not null and a.ORDER_NO<>'')", topClause);
                    break;
                case LISHelper.SampleQueryActionType.TB_INSTRUMENT_LIST:
                    // Uses @p1 because the instrument is always passed as the second value;
                    // TransferResultToLABRESULT calls this with only the instrument filled in.
                    sql = @"SELECT * from TB_INSTRUMENT_LIST a WHERE a.INSTRUMENT_CODE=@p1";
                    break;
                case LISHelper.SampleQueryActionType.ValidatedResultInfo_BACT:
                    // The anti_ aliases keep the antibiotic's method and results apart from
                    // same-named columns of the other tables in the * expansion. The left joins
                    // keep a bacterium row even when it has no antibiotic results, and
                    // d.report_seq sets the order of the antibiotics.
                    sql = @"SELECT c.TEST_METHOD as 'anti_testmethod', c.current_result as 'anti_result',c.addt_result as 'anti_addtresult', * FROM TB_CURRENT_SAMPLE_INFO a " +
        " INNER JOIN TB_BIO_CURRENT_BACT_RESULT b ON a.SAMPLE_DATE=b.SAMPLE_DATE AND a.INSTRUMENT=b.INSTRUMENT AND a.SAMPLE_NO=b.SAMPLE_NO " +
        " LEFT JOIN TB_BIO_CURRENT_ANTI_RESULT c ON b.SAMPLE_DATE=c.SAMPLE_DATE AND b.INSTRUMENT=c.INSTRUMENT AND b.SAMPLE_NO=c.SAMPLE_NO AND b.BACT_CODE=c.BACT_CODE" +
        " LEFT JOIN TB_BIO_ANTIBIOTICS_ITEM d ON c.INSTRUMENT=d.INSTRUMENT AND c.ANTI_CODE=d.ANTI_CODE " +
        " WHERE a.VALIDATE_FLAG='2' and a.SAMPLE_DATE=@p0 AND a.INSTRUMENT=@p1 " +
        " AND a.SAMPLE_NO=@p2 order by a.sample_date, a.instrument,a.sample_no,d.report_seq";
                    break;
                default:
                    break;
            }

            // Only the first table of the result set is read.
            DataTable table = SqlHelper.ExecuteDataset(lisConnString, CommandType.Text, sql, sampleDate, instrument, sampleNo).Tables[0];
            if (table.Rows.Count == 0)
            {
                return "";
            }
            return JsonConvert.SerializeObject(table, new Newtonsoft.Json.Converters.DataTableConverter());
        }

        /// <summary>
        /// Writes the current local time and the message to one sample's TB_CURRENT_SAMPLE_INFO row
        /// and returns the result of SqlHelper.ExecuteNonQuery.
        /// </summary>
        public int UpdateSentFlag(string lisConnString, LISHelper.UpdateActionType updateActionType,
                                                  string instrument = "", string sampleDate = "", string sampleNo = "", string message = "")
        {
            string sql = "";
            // Single quotes are removed from message before it is stored; message must not be
            // null, because Replace is called on it.
            message = message.Replace("'", "");
            switch (updateActionType)
            {
                case LISHelper.UpdateActionType.Sending:
                    sql = @"update TB_CURRENT_SAMPLE_INFO set sendflag=1,sendtime=@p3,sendMessage=@p4 " +
                        " WHERE SAMPLE_DATE=@p0 AND INSTRUMENT=@p1 AND SAMPLE_NO=@p2";
                    break;
                case LISHelper.UpdateActionType.Sended:
                    sql = @"update TB_CURRENT_SAMPLE_INFO set sendflag=2,sendtime=@p3,sendMessage=@p4 " +
                        " WHERE SAMPLE_DATE=@p0 AND INSTRUMENT=@p1 AND SAMPLE_NO=@p2";
                    break;
                case LISHelper.UpdateActionType.SendError:
                    sql = @"update TB_CURRENT_SAMPLE_INFO set sendflag=-1,sendtime=@p3,sendMessage=@p4 " +
                        " WHERE SAMPLE_DATE=@p0 AND INSTRUMENT=@p1 AND SAMPLE_NO=@p2";
                    break;
                default:
                    break;
            }

            // The timestamp is passed as text in the form yyyy-MM-dd HH:mm:ss for @p3, after
            // sampleDate, instrument and sampleNo for @p0 to @p2.
            return SqlHelper.ExecuteNonQuery(lisConnString, CommandType.Text, sql, sampleDate, instrument, sampleNo, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"), message);
        }

        /// <summary>
        /// Either returns item property rows as JSON, or builds one JSON object holding an item's
        /// name, unit, reference text, low and high limits and result flag; any other action gives
        /// an empty string.
        /// </summary>
        public string ExecuteItemQueryAction(string lisConnString, LISHelper.ItemQueryActionType itemActionType,
                                                string instrument = "", string itemCode = "", string result = "", string gender = "", string age = "", string sampletype = "", string diagnose = "")
        {
            string sql = "";
            string resultValue = "";
            switch (itemActionType)
            {
                case LISHelper.ItemQueryActionType.GetCalcuatedItemProperty:
                    // Defaults are set first so that every key exists. ResultFlag starts as "M",
                    // which is kept when the result is not numeric or lies inside the range.
                    JObject json = new JObject();
                    json.Add("ItemCode", "");
                    json.Add("ItemName", "");
                    json.Add("Ref", "");
                    json.Add("Unit", "");
                    json.Add("RefLowest", "");
                    json.Add("RefHighest", "");
                    json.Add("ResultFlag", "M");
                    sql = @"SELECT * FROM TB_ITEM_PROPERTY a " +
    " WHERE a.INSTRUMENT=@p0 AND a.ITEM_CODE=@p1";
                    DataTable table = SqlHelper.ExecuteDataset(lisConnString, CommandType.Text, sql, instrument, itemCode).Tables[0];
                    // The instrument and item code must exist in TB_ITEM_PROPERTY, because Rows[0]
                    // throws on an empty table.
                    DataRow row = table.Rows[0];
                    json["ItemCode"] = StringHelper.GetString(row["ITEM_CODE"]);
                    json["ItemName"] = StringHelper.GetString(row["ITEM_NAME"]);
                    json["Ref"] = StringHelper.GetString(row["REPORT_LIMIT"]);
                    json["Unit"] = StringHelper.GetString(row["UNIT"]);
                    json["RefLowest"] = StringHelper.GetString(row["NORMAL_LOW"], "0");
                    json["RefHighest"] = StringHelper.GetString(row["NORMAL_HIGH"], "0");
                    // The flag from the property table is computed only for numeric results of
                    // items whose REPORT_LIMIT text is not empty.
                    if (StringHelper.IsNumeric(result) && !string.IsNullOrEmpty(StringHelper.GetString(row["REPORT_LIMIT"])))
                    {
                        double rs = 0, rsh = 0, rsl = 0;
                        double.TryParse(result, out rs);
                        double.TryParse(StringHelper.GetString(json["RefLowest"]), out rsl);
                        double.TryParse(StringHelper.GetString(json["RefHighest"]), out rsh);
                        LogHelper.Debug(string.Format("ItemCode:{0},ItemName:{1},Result:{2},Ref:{3},Low:{4},High:{5}",
                                                        StringHelper.GetString(row["ITEM_CODE"]), StringHelper.GetString(row["ITEM_NAME"]),
                                                        rs, StringHelper.GetString(row["REPORT_LIMIT"]), rsl, rsh));
                        // The range check runs only when high is not below low. Example: with
                        // limits 3.5 and 9.5, a result of 12.5 gives "H", 2.1 gives "L" and 6.0
                        // keeps "M".
                        if (rsh >= rsl)
                        {
                            if (rs > rsh)
                            {
                                //结果高于
                                json["ResultFlag"] = "H";
                            }
                            else if (rs < rsl)
                            {
                                //结果低于
                                json["ResultFlag"] = "L";
                            }
                        }
                    }
                    //取TB_ITEM_LIMITS
                    sql = "";
                    // limitsSql holds the fixed part and sql collects only the optional
                    // conditions. An empty sql afterwards means no condition applies, and
                    // TB_ITEM_LIMITS is not read.
                    string limitsSql = "SELECT * FROM TB_ITEM_LIMITS where 1=1 " +
        " and INSTRUMENT=@p0 and ITEM_CODE=@p1 ";
                    // A condition is added only when the item property enables it with "Y" and the
                    // caller passed a value. All six values are always passed, so @p2 to @p5 match
                    // gender, age, sampletype and diagnose.
                    if (StringHelper.GetString(row["IS_GENDER"]) == "Y" && !string.IsNullOrEmpty(gender))
                    {
                        sql += " and GENDER=@p2";
                    }
                    if (StringHelper.GetString(row["IS_AGE"]) == "Y" && !string.IsNullOrEmpty(age))
                    {
                        // Age limits are inclusive: AGE_LOW 18 and AGE_HIGH 60 accept ages 18
                        // through 60. @p3 appears twice but is bound to one value.
                        sql += " and (AGE_LOW<=@p3 and AGE_HIGH>=@p3) ";
                    }
                    if (StringHelper.GetString(row["IS_SAMPLETYPE"]) == "Y" && !string.IsNullOrEmpty(sampletype))
                    {
                        sql += " and SAMPLE_TYPE=@p4";
                    }
                    if (StringHelper.GetString(row["IS_DISGNOSIS"]) == "Y" && !string.IsNullOrEmpty(diagnose))
                    {
                        sql += " and DISGNOSIS=@p5";
                    }
                    if (!string.IsNullOrEmpty(sql))
                    {
                        sql = limitsSql + sql;
                        LogHelper.Debug("取参考值SQL:" + sql);
                        DataTable table2 = SqlHelper.ExecuteDataset(lisConnString, CommandType.Text, sql, instrument, itemCode, gender, age, sampletype, diagnose).Tables[0];
                        // The first matching limits row replaces the reference text and limits;
                        // with no match, the values and flag from the property table stay.
                        if (table2.Rows.Count > 0)
                        {
                            DataRow row2 = table2.Rows[0];
                            json["Ref"] = StringHelper.GetString(row2["LIMIT_VALUE"]);
                            json["RefLowest"] = StringHelper.GetString(row2["LIMIT_LOW"], "0");
                            json["RefHighest"] = StringHelper.GetString(row2["LIMIT_HIGH"], "0");
                            double rs = 0, rsh = 0, rsl = 0;
                            double.TryParse(result, out rs);
                            double.TryParse(json["RefLowest"].ToString(), out rsl);
                            double.TryParse(json["RefHighest"].ToString(), out rsh);
                            // The flag is reset and recomputed from the limits row alone, without
                            // the REPORT_LIMIT check that the first computation needed.
                            json["ResultFlag"] = "M";
                            if (StringHelper.IsNumeric(result) && rsh >= rsl)
                            {
                                if (rs > rsh)
                                {
                                    //结果高于
                                    json["ResultFlag"] = "H";
                                }
                                else if (rs < rsl)
                                {
                                    //结果低于
                                    json["ResultFlag"] = "L";
                                }
                            }
                            LogHelper.Debug(string.Format("ItemCode:{0},ItemName:{1},Result:{2},Ref:{3},Low:{4},High:{5},flag:{6}",
                                                            row["ITEM_CODE"].ToString(), row["ITEM_NAME"].ToString(),
                                                            rs, row["REPORT_LIMIT"].ToString(), rsl, rsh, json["ResultFlag"].ToString()));
                        }
                    }
                    // Serialized as a single object, not an array; TransferResultToLABRESULT reads
                    // Unit, ResultFlag and Ref from it.
                    resultValue = JsonConvert.SerializeObject(json);
                    break;
                case LISHelper.ItemQueryActionType.TB_ITEM_PROPERTY:
                    sql = @"SELECT * FROM TB_ITEM_PROPERTY a " +
    " WHERE a.INSTRUMENT=@p0 AND a.ITEM_CODE=@p1";
                    // Unlike the other readers, an empty result here is serialized and not turned
                    // into an empty string.
                    DataTable table3 = SqlHelper.ExecuteDataset(lisConnString, CommandType.Text, sql, instrument, itemCode).Tables[0];
                    resultValue = JsonConvert.SerializeObject(table3, new Newtonsoft.Json.Converters.DataTableConverter());
                    break;
                default:
                    break;
            }

            return resultValue;
        }

        /// <summary>
        /// Returns the report items mapped to a fee item for one instrument, or an empty string
        /// when there are none.
        /// </summary>
        public string GetTestItemesByFeeItemCode(string lisConnString, string instrument = "", string FeeItemCode = "")
        {
            string sql = @"SELECT * FROM TB_FEEITEM_VS_REPORTITEM a " +
" WHERE a.INSTRUMENT=@p0 AND a.FEEITEM_NO=@p1";
            DataTable table = SqlHelper.ExecuteDataset(lisConnString, CommandType.Text, sql, instrument, FeeItemCode).Tables[0];
            if (table.Rows.Count == 0)
            {
                return "";
            }
            return JsonConvert.SerializeObject(table, new Newtonsoft.Json.Converters.DataTableConverter());

        }

        /// <summary>
        /// Rebuilds one sample's report rows from its validated current results: it deletes the
        /// sample's rows in the target table and inserts new ones. The instrument must exist in
        /// TB_INSTRUMENT_LIST, because an empty lookup returns an empty string and instruments[0]
        /// then has nothing to index.
        /// </summary>
        public void TransferResultToLABRESULT(string lisConnString, string instrument = "", string sampleDate = "", string sampleNo = "")
        {
            string instrumentJson = ExecuteSampleQueryAction(lisConnString, LISHelper.SampleQueryActionType.TB_INSTRUMENT_LIST, instrument);
            // Instrument kind "XJ", compared after ToUpper, sends results to TB_LABRESULTXJ; any
            // other kind sends them to TB_LABRESULT.
            JArray instruments = JsonConvert.DeserializeObject(instrumentJson) as JArray;
            //通道类型
            if (StringHelper.GetString(instruments[0]["INSTRUMENT_KIND"]).ToUpper() == "XJ")
            {
                // The delete runs before the validated results are read, so a sample with no
                // validated bacteria results ends up with no rows in TB_LABRESULTXJ.
                string sql = @"delete FROM TB_LABRESULTXJ " +
" WHERE instrument=@p0 AND sample_no=@p1 AND sample_date=@p2";
                SqlHelper.ExecuteNonQuery(lisConnString, CommandType.Text, sql, instrument, sampleNo, sampleDate);
                string results = ExecuteSampleQueryAction(lisConnString, LISHelper.SampleQueryActionType.ValidatedResultInfo_BACT,
                                        instrument, sampleDate, sampleNo);
                if (results.Length == 0) return;
                JArray json = JsonConvert.DeserializeObject(results) as JArray;
                // i is the print_order of each inserted row and starts at 1, in the order the BACT
                // query returns rows.
                int i = 1;
                foreach (var jo in json)
                {
                    string sql2 = @"SELECT COUNT(*) FROM TB_LABRESULTXJ a " +
        " WHERE a.instrument=@p0 AND a.sample_no=@p1 AND a.sample_date=@p2 " +
        " AND a.print_order=@p3";
                    // The insert is skipped when a row with print_order i already exists, and i
                    // advances only after an insert, so the positions stay without gaps.
                    int count = (int)SqlHelper.ExecuteScalar(lisConnString, CommandType.Text, sql2, instrument, sampleNo, sampleDate, i);
                    if (count <= 0)
                    {
                        sql2 = @"INSERT INTO TB_LABRESULTXJ " +
                " (instrument, sample_no, sample_date, print_order, bact_code, bact_name, " +
                " anti_code, anti_name, bact_result, resultkind, anti_Result, addt_result, " +
                " test_method, result_date_time, feeitem_no, feeitem_name, order_no, reqno," +
                " bact_addtresult) " +
                " VALUES (@p0, @p1, @p2, @p3, @p4, @p5, " +
                " @p6, @p7, @p8, @p9, @p10, @p11, @p12, @p13, @p14, @p15, @p16, @p17 , @p18)";
                        // Bacterium fields come from the BACT result columns and antibiotic fields
                        // from the anti_ aliases. FIRST_VALIDATE_DATE becomes result_date_time,
                        // and the four fee and order columns are written as empty strings.
                        SqlHelper.ExecuteNonQuery(lisConnString, CommandType.Text, sql2,
                                                      jo["INSTRUMENT"].ToString(), jo["SAMPLE_NO"].ToString(), jo["SAMPLE_DATE"].ToString(), i,
                                                      StringHelper.GetString(jo["BACT_CODE"]), StringHelper.GetString(jo["BACT_NAME"]),
                                                      StringHelper.GetString(jo["ANTI_CODE"]), StringHelper.GetString(jo["ANTI_NAME"]),
                                                      StringHelper.GetString(jo["CURRENT_RESULT"]), StringHelper.GetString(jo["RESULT_KIND"]),
                                                      StringHelper.GetString(jo["anti_result"]), StringHelper.GetString(jo["anti_addtresult"]),
                                                      StringHelper.GetString(jo["anti_testmethod"]), StringHelper.GetString(jo["FIRST_VALIDATE_DATE"]),
                                                      "", "", "", "",
                                                      StringHelper.GetString(jo["ADDT_RESULT"]));
                        //PrintOrder增加1
                        i = i + 1;
                    }
                }
            }
            else
            {
                // The delete runs first, so a sample with no validated items ends up with no rows
                // in TB_LABRESULT.
                string sql = @"delete FROM TB_LABRESULT " +
    " WHERE instrument=@p0 AND sample_no=@p1 AND sample_date=@p2";
                SqlHelper.ExecuteNonQuery(lisConnString, CommandType.Text, sql, instrument, sampleNo, sampleDate);
                string results = ExecuteSampleQueryAction(lisConnString, LISHelper.SampleQueryActionType.ValidatedResultInfo_TB_CURRENT_ITEM_RESULT,
                                        instrument, sampleDate, sampleNo);
                if (results.Length == 0) return;
                JArray json = JsonConvert.DeserializeObject(results) as JArray;
                foreach (JObject jo in json)
                {
                    string sql2 = @"SELECT COUNT(*) FROM TB_LABRESULT a " +
        " WHERE a.instrument=@p0 AND a.sample_no=@p1 AND a.sample_date=@p2 " +
        " AND a.item_no=@p3";
                    // An item code that appears twice in the query result is inserted once,
                    // because after the first insert the count for that item_no is above zero.
                    int count = (int)SqlHelper.ExecuteScalar(lisConnString, CommandType.Text, sql2, instrument, sampleNo, sampleDate, jo["ITEM_CODE"].ToString());
                    if (count <= 0)
                    {
                        // ExecuteItemQueryAction supplies the unit, reference text and flag from
                        // the sample's gender, age, sample type and diagnosis. These JSON values
                        // must be present, because ToString is called on each of them.
                        string results2 = ExecuteItemQueryAction(lisConnString, LISHelper.ItemQueryActionType.GetCalcuatedItemProperty,
                                                                instrument, jo["ITEM_CODE"].ToString(), jo["CURRENT_RESULT"].ToString()
                                                                , jo["GENDER"].ToString()
                                                                , jo["AGE"].ToString()
                                                                , jo["SAMPLE_TYPE"].ToString()
                                                                , jo["DIAGNOSE"].ToString());
                        JObject jdata = JsonConvert.DeserializeObject(results2) as JObject;
                        //插入TB_LABRESULT
                        sql2 = @"INSERT INTO TB_LABRESULT " +
                " (instrument, sample_no, sample_date, item_no, " +
                " item_name, print_order, result_date_time, result, unit, resultflag, ref, " +
                " feeitem_no, feeitem_name, order_no, reqno) " +
                " VALUES (@p0, @p1, @p2, @p3, @p4, @p5, @p6, @p7, @p8, @p9 , @p10, @p11, @p12, @p13, @p14)";
                        // print_order takes the item's REPORT_SEQ, so TB_LABRESULT follows the
                        // order set in the item properties; the fee and order columns are left
                        // empty.
                        SqlHelper.ExecuteNonQuery(lisConnString, CommandType.Text, sql2,
                                                      jo["INSTRUMENT"].ToString(), jo["SAMPLE_NO"].ToString(), jo["SAMPLE_DATE"].ToString(),
                                                      StringHelper.GetString(jo["ITEM_CODE"]), StringHelper.GetString(jo["ITEM_NAME"]),
                                                      StringHelper.GetString(jo["REPORT_SEQ"]), StringHelper.GetString(jo["FIRST_VALIDATE_DATE"]),
                                                      StringHelper.GetString(jo["CURRENT_RESULT"]), StringHelper.GetString(jdata["Unit"]), StringHelper.GetString(jdata["ResultFlag"]),
                                                      StringHelper.GetString(jdata["Ref"]),
                                                      "", "", "", "");
                    }
                }
            }
        }

        /// <summary>
        /// Runs the given SQL text unchanged with no parameters and returns the first table as
        /// JSON, or an empty string when it has no rows.
        /// </summary>
        public string ExecuteQueySQL(string lisConnString, string sql)
        {
            DataTable table = SqlHelper.ExecuteDataset(lisConnString, CommandType.Text, sql).Tables[0];
            if (table.Rows.Count == 0)
            {
                return "";
            }
            return JsonConvert.SerializeObject(table, new Newtonsoft.Json.Converters.DataTableConverter());

        }

        /// <summary>
        /// Returns the operator_id from the first row that matches the operator name, passed
        /// through StringHelper.GetString.
        /// </summary>
        public string getOperatorCodeByName(string lisConnString, string name)
        {
            string sql = "select a.operator_id from tb_operator a where a.OPERATE_NAME=@p0";
            return StringHelper.GetString(SqlHelper.ExecuteScalar(lisConnString, CommandType.Text, sql, name));
        }
        #endregion
    }
}
