// Stand-in for Oracle's ODP.NET client (Oracle.DataAccess.Client): a PostgreSQL transaction. Commands on
// the connection run inside it until it ends.
using Npgsql;

namespace Oracle.DataAccess.Client
{
    public class OracleTransaction
    {
        private readonly NpgsqlTransaction transaction;

        internal OracleTransaction(NpgsqlTransaction transaction)
        {
            this.transaction = transaction;
        }

        public void Commit()
        {
            transaction.Commit();
        }

        public void Rollback()
        {
            transaction.Rollback();
        }
    }
}
