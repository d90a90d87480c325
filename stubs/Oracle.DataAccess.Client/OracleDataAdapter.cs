// Stand-in for Oracle's ODP.NET client (Oracle.DataAccess.Client): fills tables from PostgreSQL.
using System.Collections.Generic;
using System.Data;
using Npgsql;

namespace Oracle.DataAccess.Client
{
    public class OracleDataAdapter
    {
        private readonly OracleCommand command;

        public OracleDataAdapter(OracleCommand command)
        {
            this.command = command;
        }

        public int Fill(DataTable dataTable)
        {
            using (NpgsqlCommand query = command.ToNpgsql())
            {
                return new NpgsqlDataAdapter(query).Fill(dataTable);
            }
        }

        /// <summary>
        /// Runs a stored procedure and reads each refcursor it opens into a table of its own, in the
        /// order of its output parameters. The cursors live only inside the transaction of the call.
        /// </summary>
        public int Fill(DataSet dataSet)
        {
            NpgsqlConnection session = command.Connection.Session;
            using (NpgsqlTransaction transaction = session.BeginTransaction())
            {
                List<string> cursors = new List<string>();
                using (NpgsqlCommand call = command.ToNpgsql())
                using (NpgsqlDataReader reader = call.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        for (int i = 0; i < reader.FieldCount; i++)
                        {
                            cursors.Add(reader.GetString(i));
                        }
                    }
                }
                int rows = 0;
                foreach (string cursor in cursors)
                {
                    DataTable table = new DataTable();
                    string fetch = "fetch all from \"" + cursor.Replace("\"", "\"\"") + "\"";
                    rows += new NpgsqlDataAdapter(fetch, session).Fill(table);
                    dataSet.Tables.Add(table);
                }
                transaction.Commit();
                return rows;
            }
        }
    }
}
