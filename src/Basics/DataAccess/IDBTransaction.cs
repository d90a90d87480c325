/*
 * Contract for work inside one transaction: Connect opens the connection and begins the
 * transaction, the query methods run inside it, and Commit or Rollback ends it before Disconnect
 * closes the connection.
 */
using System.Data;
using Oracle.DataAccess.Client;

namespace Brisalin.LANLEVO.PRD.Basics.DataAccess
{
    /// <summary>
    /// 数据库事务连接
    /// </summary>
    public interface IDBTransaction
    {
        ConnectionState ConnState { get; }

        /// <summary>
        /// Opens the connection and begins the transaction.
        /// </summary>
        void Connect();

        void Disconnect();

        void Commit();

        void Rollback();

        /// <summary>
        /// Returns the number of rows affected.
        /// </summary>
        int ExecuteNonQuery(string sql, params OracleParameter[] parameters);

        DataTable GetSqlResultToDt(string sql, params OracleParameter[] parameters);

        string GetSqlResultToStr(string sql, params OracleParameter[] parameters);
    }
}
