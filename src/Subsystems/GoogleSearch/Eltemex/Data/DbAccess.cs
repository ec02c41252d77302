/*
 * Holds a connection string and hands out newly opened SQLite connections, which the caller owns
 * and disposes. CheckIsExist runs the query through DbTool and reports whether it returned at
 * least one row.
 */
using Mono.Data.Sqlite;

namespace Eltemex.Data
{
    /// <summary>
    /// The way to one database, given by its connection string.
    /// </summary>
    public class DbAccess
    {
        readonly string connectionString;

        public DbAccess(string connectionString)
        {
            this.connectionString = connectionString;
        }

        public SqliteConnection Open()
        {
            SqliteConnection connection = new SqliteConnection(connectionString);
            connection.Open();
            return connection;
        }

        public bool CheckIsExist(string sql)
        {
            return new DbTool(this).SelectList(sql).GetItemCount() > 0;
        }
    }
}
