using System.Data;
using Oracle.DataAccess.Client;

namespace Brisalin.LANLEVO.PRD.Basics.DataAccess
{
    /// <summary>
    /// 数据库连接（无事务）
    /// </summary>
    public interface IDBConnection
    {
        ConnectionState ConnState { get; }

        void Open();

        void Close();

        /// <summary>
        /// Runs a stored procedure with its arguments in array order and gives one table per
        /// RefCursor output, in parameter order.
        /// </summary>
        DataSet ExecStoredProcedure(string procName, OracleParameter[] parameters);

        /// <summary>
        /// Runs a query; a closed connection is opened for it and closed again.
        /// </summary>
        DataTable GetSqlResultToDt(string sql, OracleParameter[] parameters);
    }
}
