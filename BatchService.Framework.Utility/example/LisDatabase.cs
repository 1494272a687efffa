/*
 * Rebuilds a fixed set of lab tables through MySqlConnector and seeds them with sample rows.
 * Create drops and recreates each table from the Tables entries, then inserts every Rows entry
 * with parameters, all on one open connection. Running it again discards earlier changes to these
 * tables, so each run of the example starts from the same data.
 */
using System;
using MySqlConnector;

namespace LisExample
{
    /// <summary>
    /// The tables of the lab information system that LISHelper reads, in the MariaDB database
    /// dbo that stands in for its SQL Server, with one instrument's samples of 2017-03-01.
    /// </summary>
    public static class LisDatabase
    {
        /// <summary>
        /// Each entry is a table name, a space, then the column list for CREATE TABLE; Create cuts
        /// the name at the first space, so that space must directly follow the name. Most columns
        /// are varchar, so dates, ages and results are stored as text.
        /// </summary>
        private static readonly string[] Tables =
        {
            "TB_INSTRUMENT_LIST (INSTRUMENT_CODE varchar(20), INSTRUMENT_NAME varchar(50), INSTRUMENT_KIND varchar(10))",
            "TB_CURRENT_SAMPLE_INFO (SAMPLE_DATE varchar(10), INSTRUMENT varchar(20), SAMPLE_NO varchar(10), PATIENT_NAME varchar(50), GENDER varchar(2), AGE varchar(5), " +
                "SAMPLE_TYPE varchar(10), DIAGNOSE varchar(50), DEPARTMENT varchar(10), PATIENT_TYPE varchar(10), VALIDATE_FLAG varchar(2), VALIDATE_DOCTOR varchar(20), " +
                "FIRST_VALIDATE_DATE varchar(19), BARCODE varchar(20), ORDER_NO varchar(20), SENDFLAG int, SENDTIME varchar(19), SENDMESSAGE varchar(200))",
            "TB_CURRENT_ITEM_RESULT (SAMPLE_DATE varchar(10), INSTRUMENT varchar(20), SAMPLE_NO varchar(10), ITEM_CODE varchar(20), CURRENT_RESULT varchar(20))",
            "TB_ITEM_PROPERTY (INSTRUMENT varchar(20), ITEM_CODE varchar(20), ITEM_NAME varchar(50), UNIT varchar(20), REPORT_LIMIT varchar(30), NORMAL_LOW varchar(10), " +
                "NORMAL_HIGH varchar(10), IS_GENDER char(1), IS_AGE char(1), IS_SAMPLETYPE char(1), IS_DISGNOSIS char(1), PRINT_TYPE char(1), REPORT_SEQ int, IS_COUNT char(1), FORMULA varchar(50))",
            "TB_ITEM_LIMITS (INSTRUMENT varchar(20), ITEM_CODE varchar(20), GENDER varchar(2), AGE_LOW int, AGE_HIGH int, SAMPLE_TYPE varchar(10), DISGNOSIS varchar(50), " +
                "LIMIT_VALUE varchar(30), LIMIT_LOW varchar(10), LIMIT_HIGH varchar(10))",
            "TB_LABRESULT (instrument varchar(20), sample_no varchar(10), sample_date varchar(10), item_no varchar(20), item_name varchar(50), print_order int, " +
                "result_date_time varchar(19), result varchar(20), unit varchar(20), resultflag varchar(2), ref varchar(30), feeitem_no varchar(20), feeitem_name varchar(50), order_no varchar(20), reqno varchar(20))",
            "TB_CODE_INFO (CODE_KIND varchar(10), CODE_NAME varchar(10), CODE_INFO varchar(50))",
            "TB_OPERATOR (OPERATOR_ID varchar(10), OPERATE_NAME varchar(20), VALIDATE_FLAG varchar(2), PASSWORD varchar(50), SHORTNAME varchar(10), ROLE varchar(10), " +
                "DEPARTMENT varchar(10), REFRESH_FLAG varchar(2), LAST_MODIFIED varchar(19), updatetime varchar(19))",
            "TB_REPORTLIMIT (sample_date varchar(10), instrument varchar(20), sample_no varchar(10), item_code varchar(20), sendflag varchar(2))",
            "TB_FEEITEM_VS_REPORTITEM (INSTRUMENT varchar(20), FEEITEM_NO varchar(20), ITEM_CODE varchar(20))"
        };

        /// <summary>
        /// Each row starts with its table name, then one value per column in the Tables order,
        /// since the INSERT names no columns. Sample 1 has GLU 7.2, K 3.1 and ALT 30 against
        /// 3.9-6.1, 3.5-5.5 and 0-40; ALT has IS_AGE Y, and TB_ITEM_LIMITS gives it 0-25 for ages 0
        /// to 12, where sample 2 (age 8) falls. Fee item F100 maps to GLU and K.
        /// </summary>
        private static readonly object[][] Rows =
        {
            new object[] { "TB_INSTRUMENT_LIST", "BC01", "生化分析仪", "SH" },
            new object[] { "TB_CURRENT_SAMPLE_INFO", "2017-03-01", "BC01", "1", "张三", "M", "45", "血清", "", "01", "1", "2", "李医生", "2017-03-01 10:00:00", "B0001", "", null, null, null },
            new object[] { "TB_CURRENT_SAMPLE_INFO", "2017-03-01", "BC01", "2", "李四", "F", "8", "血清", "", "01", "1", "1", "", "", "B0002", "", null, null, null },
            new object[] { "TB_CURRENT_ITEM_RESULT", "2017-03-01", "BC01", "1", "GLU", "7.2" },
            new object[] { "TB_CURRENT_ITEM_RESULT", "2017-03-01", "BC01", "1", "K", "3.1" },
            new object[] { "TB_CURRENT_ITEM_RESULT", "2017-03-01", "BC01", "1", "ALT", "30" },
            new object[] { "TB_CURRENT_ITEM_RESULT", "2017-03-01", "BC01", "2", "ALT", "30" },
            new object[] { "TB_ITEM_PROPERTY", "BC01", "GLU", "葡萄糖", "mmol/L", "3.9-6.1", "3.9", "6.1", "N", "N", "N", "N", "1", 1, "N", "" },
            new object[] { "TB_ITEM_PROPERTY", "BC01", "K", "钾", "mmol/L", "3.5-5.5", "3.5", "5.5", "N", "N", "N", "N", "1", 2, "N", "" },
            new object[] { "TB_ITEM_PROPERTY", "BC01", "ALT", "谷丙转氨酶", "U/L", "0-40", "0", "40", "N", "Y", "N", "N", "1", 3, "N", "" },
            new object[] { "TB_ITEM_LIMITS", "BC01", "ALT", "", 0, 12, "", "", "0-25", "0", "25" },
            new object[] { "TB_CODE_INFO", "DP", "01", "检验科" },
            new object[] { "TB_OPERATOR", "007", "李医生", "1", "", "LYS", "1", "01", "0", "2017-01-01 00:00:00", "2017-01-01 00:00:00" },
            new object[] { "TB_REPORTLIMIT", "2017-03-01", "BC01", "1", "GLU", null },
            new object[] { "TB_FEEITEM_VS_REPORTITEM", "BC01", "F100", "GLU" },
            new object[] { "TB_FEEITEM_VS_REPORTITEM", "BC01", "F100", "K" }
        };

        /// <summary>
        /// Creates the tables anew and fills them.
        /// </summary>
        public static void Create(string connectionString)
        {
            using (var connection = new MySqlConnection(connectionString))
            {
                connection.Open();
                foreach (var table in Tables)
                {
                    var name = table.Substring(0, table.IndexOf(' '));
                    // Dropping first lets the CREATE succeed on a database that already holds the
                    // tables.
                    Execute(connection, "DROP TABLE IF EXISTS " + name);
                    Execute(connection, "CREATE TABLE " + table);
                }
                foreach (var row in Rows)
                {
                    // One command per row, its values bound as parameters rather than written into
                    // the SQL.
                    using (var command = new MySqlCommand("", connection))
                    {
                        var names = new string[row.Length - 1];
                        // Numbering starts at 1 because index 0 holds the table name, so the
                        // values are @p1 onward.
                        for (int i = 1; i < row.Length; i++)
                        {
                            names[i - 1] = "@p" + i;
                            // Null becomes DBNull, so the column is stored as SQL NULL, as in the
                            // send-status columns.
                            command.Parameters.AddWithValue(names[i - 1], row[i] ?? DBNull.Value);
                        }
                        // Only the table name from the static Rows array enters the SQL text; the
                        // values stay parameters.
                        command.CommandText = "INSERT INTO " + row[0] + " VALUES (" + string.Join(", ", names) + ")";
                        command.ExecuteNonQuery();
                    }
                }
            }
        }

        private static void Execute(MySqlConnection connection, string sql)
        {
            // Runs a statement that returns no rows.
            using (var command = new MySqlCommand(sql, connection))
            {
                command.ExecuteNonQuery();
            }
        }
    }
}
