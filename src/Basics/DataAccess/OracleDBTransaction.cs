/*
 * Holds one connection and the transaction begun on it. Connect opens both, each query and command
 * then runs on that connection inside the transaction, and Commit or Rollback ends it before
 * Disconnect closes the connection. transaction stays null until Connect runs, so calling Commit
 * or Rollback before it throws NullReferenceException.
 */
using System;
using System.Data;
using Oracle.DataAccess.Client;

namespace Brisalin.LANLEVO.PRD.Basics.DataAccess
{
    /// <summary>
    /// Oracle数据库事务连接
    /// </summary>
    public class OracleDBTransaction : IDBTransaction
    {
        private readonly OracleConnection connection;
        private OracleTransaction transaction;

        public OracleDBTransaction(string connectionString)
        {
            connection = new OracleConnection(connectionString);
        }

        public ConnectionState ConnState
        {
            get { return connection.State; }
        }

        public void Connect()
        {
            connection.Open();
            transaction = connection.BeginTransaction();
        }

        public void Disconnect()
        {
            connection.Close();
        }

        public void Commit()
        {
            transaction.Commit();
        }

        public void Rollback()
        {
            transaction.Rollback();
        }

        public int ExecuteNonQuery(string sql, params OracleParameter[] parameters)
        {
            // The command uses the shared connection, so it runs inside the open transaction. It
            // returns the number of rows affected.
            return OracleDBConnection.CreateCommand(connection, sql, parameters).ExecuteNonQuery();
        }

        public DataTable GetSqlResultToDt(string sql, params OracleParameter[] parameters)
        {
            return OracleDBConnection.Fill(OracleDBConnection.CreateCommand(connection, sql, parameters));
        }

        public string GetSqlResultToStr(string sql, params OracleParameter[] parameters)
        {
            // Takes the first column of the first row. Convert.ToString turns a null result into
            // an empty string rather than null.
            return Convert.ToString(OracleDBConnection.CreateCommand(connection, sql, parameters).ExecuteScalar());
        }
    }
}
