/*
 * Runs stored procedures and SQL over one connection that has no transaction. ExecStoredProcedure
 * fills a DataSet with one table per cursor output, while GetSqlResultToDt opens a closed
 * connection just for its query and closes it again. CreateCommand and Fill are shared with
 * OracleDBTransaction, so SQL text on both paths binds its parameters by name.
 */
using System.Data;
using Oracle.DataAccess.Client;

namespace Brisalin.LANLEVO.PRD.Basics.DataAccess
{
    /// <summary>
    /// Oracle数据库连接
    /// </summary>
    public class OracleDBConnection : IDBConnection
    {
        private readonly OracleConnection connection;

        public OracleDBConnection(string connectionString)
        {
            connection = new OracleConnection(connectionString);
        }

        public ConnectionState ConnState
        {
            get { return connection.State; }
        }

        public void Open()
        {
            connection.Open();
        }

        public void Close()
        {
            connection.Close();
        }

        public DataSet ExecStoredProcedure(string procName, OracleParameter[] parameters)
        {
            OracleCommand command = new OracleCommand(procName, connection);
            // BindByName stays false here, so the procedure's arguments are matched by their
            // position in the array.
            command.CommandType = CommandType.StoredProcedure;
            command.Parameters.AddRange(parameters);
            DataSet ds = new DataSet();
            new OracleDataAdapter(command).Fill(ds);
            return ds;
        }

        public DataTable GetSqlResultToDt(string sql, OracleParameter[] parameters)
        {
            // Remembers whether this call did the opening, so the finally block closes only a
            // connection it opened. A connection the caller opened is left open.
            bool opened = connection.State != ConnectionState.Open;
            if (opened)
            {
                connection.Open();
            }
            try
            {
                return Fill(CreateCommand(connection, sql, parameters));
            }
            finally
            {
                if (opened)
                {
                    connection.Close();
                }
            }
        }

        /// <summary>
        /// SQL text binds its parameters by name, so their order in the array does not matter.
        /// </summary>
        internal static OracleCommand CreateCommand(OracleConnection connection, string sql, OracleParameter[] parameters)
        {
            OracleCommand command = new OracleCommand(sql, connection);
            command.BindByName = true;
            // A null array is accepted and gives a command with no parameters.
            if (parameters != null)
            {
                command.Parameters.AddRange(parameters);
            }
            return command;
        }

        internal static DataTable Fill(OracleCommand command)
        {
            DataTable dt = new DataTable();
            new OracleDataAdapter(command).Fill(dt);
            return dt;
        }
    }
}
