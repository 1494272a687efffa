/*
 * Each Execute method opens a fresh connection, builds a command with positional parameters, runs
 * it and disposes both before returning. No connection outlives a call, and results come back
 * disconnected.
 */
using System;
using System.Configuration;
using System.Data;
using System.Data.Common;

namespace BatchService.Framework.Utility
{
    /// <summary>
    /// ADO.NET helper. Connections come from the DbProviderFactory that the appSetting
    /// DbProviderName names (System.Data.SqlClient when unset). The values given after the
    /// command text are bound in order as the parameters @p0, @p1, ... (null as DBNull).
    /// </summary>
    public static class SqlHelper
    {
        private static DbProviderFactory Factory
        {
            // Resolved from configuration on every access; a provider name that is not registered
            // makes GetFactory throw.
            get { return DbProviderFactories.GetFactory(ConfigurationManager.AppSettings["DbProviderName"] ?? "System.Data.SqlClient"); }
        }

        private static DbCommand CreateCommand(DbConnection connection, CommandType commandType, string commandText, object[] parameterValues)
        {
            var command = connection.CreateCommand();
            command.CommandType = commandType;
            command.CommandText = commandText;
            // The command text must use @p0, @p1, ... in the order the values are passed: for
            // "UPDATE T SET A = @p0 WHERE Id = @p1", "x", 5, @p0 is x and @p1 is 5.
            for (int i = 0; i < parameterValues.Length; i++)
            {
                var parameter = command.CreateParameter();
                parameter.ParameterName = "@p" + i;
                parameter.Value = parameterValues[i] ?? DBNull.Value;
                command.Parameters.Add(parameter);
            }
            return command;
        }

        private static DbConnection Open(string connectionString)
        {
            var connection = Factory.CreateConnection();
            connection.ConnectionString = connectionString;
            connection.Open();
            return connection;
        }

        public static DataSet ExecuteDataset(string connectionString, CommandType commandType, string commandText, params object[] parameterValues)
        {
            using (var connection = Open(connectionString))
            using (var command = CreateCommand(connection, commandType, commandText, parameterValues))
            {
                // The adapter fills one DataTable per result set, named Table, Table1 and so on,
                // and the DataSet stays usable after the connection closes.
                var adapter = Factory.CreateDataAdapter();
                adapter.SelectCommand = command;
                var ds = new DataSet();
                adapter.Fill(ds);
                return ds;
            }
        }

        public static int ExecuteNonQuery(string connectionString, CommandType commandType, string commandText, params object[] parameterValues)
        {
            using (var connection = Open(connectionString))
            using (var command = CreateCommand(connection, commandType, commandText, parameterValues))
            {
                // Returns the provider's count of rows affected.
                return command.ExecuteNonQuery();
            }
        }

        public static object ExecuteScalar(string connectionString, CommandType commandType, string commandText, params object[] parameterValues)
        {
            using (var connection = Open(connectionString))
            using (var command = CreateCommand(connection, commandType, commandText, parameterValues))
            {
                // Null when the query returns no rows, DBNull when the first column is NULL; a
                // long within int range is narrowed (3L becomes 3) so callers can unbox to int,
                // and a larger long is returned as is.
                var value = command.ExecuteScalar();
                // COUNT(*) is an int on SQL Server; MySQL-family providers return a long.
                return value is long && (long)value >= int.MinValue && (long)value <= int.MaxValue ? (object)(int)(long)value : value;
            }
        }
    }
}
