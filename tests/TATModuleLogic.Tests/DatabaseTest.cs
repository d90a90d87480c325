using System;
using System.Data;
using System.Linq;
using Brisalin.LANLEVO.PRD.Basics.DataAccess;
using Brisalin.LANLEVO.PRD.Service.DataModels;
using Npgsql;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Brisalin.LANLEVO.PRD.Service.TATModuleLogic.Tests
{
    /// <summary>
    /// Tests run against the database that db/setup.sh makes; each one leaves the policy tables empty.
    /// </summary>
    public abstract class DatabaseTest : IDisposable
    {
        protected static readonly SUserInfo User = new SUserInfo { AccountID = 1, UserID = 7 };

        /// <summary>Later than the settlement month of the reference rows (2026-11).</summary>
        protected static readonly DateTime Month = new DateTime(2027, 1, 1);

        protected static object Scalar(string sql)
        {
            using (NpgsqlConnection connection = new NpgsqlConnection(DataManager.ConnectionString))
            {
                connection.Open();
                return new NpgsqlCommand(sql, connection).ExecuteScalar();
            }
        }

        /// <summary>
        /// Sessions left inside a transaction, as a refused call that does not end its own leaves one.
        /// </summary>
        protected static long OpenTransactions()
        {
            return (long)Scalar("select count(*) from pg_stat_activity where datname = current_database() and state like 'idle in transaction%'");
        }

        protected static DataRow Single(DataTable table)
        {
            return Assert.Single(table.Rows.Cast<DataRow>());
        }

        protected static DataRow AddRow(DataTable table, params (string column, object value)[] values)
        {
            DataRow row = table.NewRow();
            foreach ((string column, object value) in values)
            {
                row[column] = value;
            }
            table.Rows.Add(row);
            return row;
        }

        public void Dispose()
        {
            Scalar(@"do $$ declare t text; begin
                for t in select tablename from pg_tables where schemaname = 'public' and tablename like 'tp_tat_%' loop
                    execute 'delete from ' || t; end loop; end $$");
        }
    }
}
