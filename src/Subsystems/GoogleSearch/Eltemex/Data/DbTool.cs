/*
 * Opens one connection through DbAccess per query and copies every row into a DataStore keyed by
 * column name, collected in order in a DataList. The connection, command and reader are disposed
 * when reading ends, so the returned list holds plain strings that stay usable afterwards.
 */
using System;
using System.Data;
using System.Globalization;
using Mono.Data.Sqlite;

namespace Eltemex.Data
{
    /// <summary>
    /// Runs queries through a DbAccess and reads their rows.
    /// </summary>
    public class DbTool
    {
        readonly DbAccess dbAccess;

        public DbTool(DbAccess dbAccess)
        {
            this.dbAccess = dbAccess;
        }

        public DataList SelectList(string sql)
        {
            DataList list = new DataList();
            using (SqliteConnection connection = dbAccess.Open())
            using (SqliteCommand command = new SqliteCommand(sql, connection))
            using (IDataReader reader = command.ExecuteReader())
            {
                while (reader.Read())
                {
                    DataStore item = new DataStore();
                    for (int i = 0; i < reader.FieldCount; i++)
                    {
                        // The invariant culture keeps numbers and dates in the same text form on
                        // any server culture; a database NULL becomes an empty string, not null.
                        item.SetAttr(reader.GetName(i), Convert.ToString(reader.GetValue(i), CultureInfo.InvariantCulture));
                    }
                    list.Add(item);
                }
            }
            return list;
        }
    }
}
