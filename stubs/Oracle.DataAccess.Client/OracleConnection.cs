// Stand-in for Oracle's ODP.NET client (Oracle.DataAccess.Client) and the Oracle server: a session on
// PostgreSQL through Npgsql.
using System.Data;
using Npgsql;

namespace Oracle.DataAccess.Client
{
    public class OracleConnection
    {
        internal NpgsqlConnection Session { get; }

        public OracleConnection(string connectionString)
        {
            Session = new NpgsqlConnection(connectionString);
        }

        public ConnectionState State
        {
            get { return Session.State; }
        }

        public void Open()
        {
            Session.Open();
        }

        public void Close()
        {
            Session.Close();
        }

        public OracleTransaction BeginTransaction()
        {
            return new OracleTransaction(Session.BeginTransaction());
        }
    }
}
