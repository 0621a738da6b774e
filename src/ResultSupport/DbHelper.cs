/*
 * Runs parameterized SQL against RSS_Settings.ConnectionString. Each call opens its own connection
 * and disposes it on return, so nothing is held between calls. GetTable fills a DataTable and
 * ExecuteScalar returns one value; both build their command through CreateCommand.
 */
using System.Data;
using Microsoft.Data.SqlClient;

namespace ResultSupport
{
    /// <summary>
    /// RSS_Settings.ConnectionString のサーバーに SQL を発行する
    /// </summary>
    public static class DbHelper
    {
        public static DataTable GetTable(string sql, Dictionary<string, object> parameters)
        {
            using var connection = new SqlConnection(RSS_Settings.ConnectionString);
            using var command = CreateCommand(sql, parameters, connection);
            var table = new DataTable();
            using var adapter = new SqlDataAdapter(command);
            // Fill opens the closed connection itself and closes it again afterwards.
            adapter.Fill(table);
            return table;
        }

        public static object ExecuteScalar(string sql, Dictionary<string, object> parameters)
        {
            using var connection = new SqlConnection(RSS_Settings.ConnectionString);
            using var command = CreateCommand(sql, parameters, connection);
            // ExecuteScalar needs an open connection. It returns the first column of the first
            // row, or null when there are no rows.
            connection.Open();
            return command.ExecuteScalar();
        }

        private static SqlCommand CreateCommand(string sql, Dictionary<string, object> parameters, SqlConnection connection)
        {
            var command = new SqlCommand(sql, connection);
            foreach (var parameter in parameters)
            {
                // A parameter whose value is null counts as not supplied, so null is sent as
                // DBNull and reaches SQL as NULL.
                command.Parameters.AddWithValue(parameter.Key, parameter.Value ?? DBNull.Value);
            }
            return command;
        }
    }
}
