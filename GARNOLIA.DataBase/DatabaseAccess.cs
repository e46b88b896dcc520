/*
 * Runs SQL text against SQL Server through ADO.NET, opening a new connection for each call from
 * the one connection string given at construction. GetData fills a DataTable, and GetListData
 * turns that table into ListValues. ExecuteQuery runs a statement that returns no rows, and
 * ExecuteScalarLong reads a single number. ReadData is the exception to the per-call pattern: it
 * hands an open reader to AllDataItemsCollection, so the connection lives on after the method
 * returns.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using GARNOLIA.DataBase.ListsValues;

namespace GARNOLIA.DataBase
{
    /// <summary>
    /// Выполнение запросов на сервере бд
    /// </summary>
    internal class DatabaseAccess
    {
        private readonly string _ConnectionString;

        internal DatabaseAccess(string connectionString)
        {
            _ConnectionString = connectionString;
        }

        internal DataTable GetData(string query)
        {
            DataTable dt = new DataTable();
            using (var connection = new SqlConnection(_ConnectionString))
            using (var adapter = new SqlDataAdapter(query, connection))
            {
                // Fill opens and closes a closed connection by itself, which is why no Open call
                // comes before it.
                adapter.Fill(dt);
            }
            return dt;
        }

        internal ListValues GetListData(string query)
        {
            return ListValues.Parse(GetData(query));
        }

        internal void ExecuteQuery(string query)
        {
            // A null or empty query is skipped, and nothing is sent to the server.
            if (string.IsNullOrEmpty(query))
            {
                return;
            }
            using (var connection = new SqlConnection(_ConnectionString))
            using (var command = new SqlCommand(query, connection))
            {
                connection.Open();
                command.ExecuteNonQuery();
            }
        }

        internal long ExecuteScalarLong(string query)
        {
            if (string.IsNullOrEmpty(query))
            {
                // -1 means "no result" here, and below it also covers a query that returns no row
                // or a NULL value.
                return -1;
            }
            using (var connection = new SqlConnection(_ConnectionString))
            using (var command = new SqlCommand(query, connection))
            {
                connection.Open();
                object result = command.ExecuteScalar();
                // Convert.ToInt64 accepts any numeric scalar, so an int column value of 42 comes
                // back as 42L.
                return result == null || result is DBNull ? -1 : Convert.ToInt64(result);
            }
        }

        internal AllDataItemsCollection<T> ReadData<T>(string query, SqlParameter[] parameters, List<ListColumnBase> columns,
            out int totalItemsCount, int pageIndex, int itemsInPage)
        {
            var connection = new SqlConnection(_ConnectionString);
            var command = new SqlCommand(query, connection);
            command.Parameters.AddRange(parameters);
            connection.Open();
            // CommandBehavior.CloseConnection ties the connection to the reader, so closing the
            // reader also closes the connection; neither object is disposed in this method.
            var reader = command.ExecuteReader(CommandBehavior.CloseConnection);
            // The total count is set through the out parameter by the collection's constructor,
            // while the reader is being consumed.
            return new AllDataItemsCollection<T>(reader, columns, out totalItemsCount, pageIndex, itemsInPage);
        }
    }
}
