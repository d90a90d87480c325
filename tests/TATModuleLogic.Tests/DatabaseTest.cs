using System;
using System.Data;
using System.Linq;
using Brisalin.LANLEVO.PRD.Basics.BaseResources.Constant;
using Brisalin.LANLEVO.PRD.Basics.DataAccess;
using Brisalin.LANLEVO.PRD.Service.DataModels;
using Brisalin.LANLEVO.PRD.WCF.DataModels;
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

        /// <summary>
        /// Approving a policy that starts in the settlement month (2026-11) is refused with -999, and
        /// approving a second policy of an approved one's kind and month with -998. Neither refusal
        /// leaves its transaction open.
        /// </summary>
        protected static void AssertAuditRefusals<T>(Func<string, DateTime, T> add, Func<T, SUserInfo, ServiceResultEntity> audit)
            where T : StrategyEntity
        {
            long open = OpenTransactions();
            T settled = add("已结算月", new DateTime(2026, 11, 1));
            settled.AuditStatus = 1;
            ServiceResultEntity early = audit(settled, User);
            Assert.Equal(ServiceResultStatus.Warning, early.Status);
            Assert.Equal(-999, early.OtherStatus);
            Assert.Equal("策略开始月不能小于系统结算月!", early.Message);

            T first = add("第一", Month);
            first.AuditStatus = 1;
            Assert.Equal(ServiceResultStatus.Success, audit(first, User).Status);
            T second = add("第二", Month);
            second.AuditStatus = 1;
            ServiceResultEntity duplicate = audit(second, User);
            Assert.Equal(ServiceResultStatus.Warning, duplicate.Status);
            Assert.Equal(-998, duplicate.OtherStatus);
            Assert.Equal("已存在相同开始日期的该类型策略!", duplicate.Message);
            Assert.Equal(open, OpenTransactions());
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
