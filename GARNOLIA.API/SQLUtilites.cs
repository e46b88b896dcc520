/*
 * Opens SQL Server connections from a connection string, either to test that a connection works or
 * to run a statement that returns no rows.
 */
using System;
using System.Data.SqlClient;

namespace GARNOLIA.API
{
    public class SQLUtilites
    {
        /// <summary>
        /// Any failure, including a malformed connection string, returns false.
        /// </summary>
        public static bool TestConnection(string connectionString)
        {
            try
            {
                using (var connection = new SqlConnection(connectionString))
                {
                    connection.Open();
                    return true;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Returns the affected-row count from ExecuteNonQuery, or -1 for a null or empty query.
        /// Connection and query errors reach the caller, and the using block closes the connection.
        /// </summary>
        public static int ExecuteQuery(string connectionString, string query)
        {
            if (!string.IsNullOrEmpty(query))
            {
                using (var connection = new SqlConnection(connectionString))
                {
                    var command = new SqlCommand(query, connection);
                    command.Connection.Open();
                    return command.ExecuteNonQuery();
                }
            }
            return -1;

        }
    }
}
