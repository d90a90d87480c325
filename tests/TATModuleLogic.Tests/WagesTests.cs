/*
 * Integration tests that add, read, edit, approve, copy and stop wage policies against the
 * database, writing through TATModuleLogicDAL and reading back through TATModuleLogic. Job-price
 * and goods-wage tables are fetched as DataTables, changed in place (cells set, rows deleted or
 * added), and their owning DataSet is passed back, so each save works from the rows' changes. A
 * policy is always read back by name after adding, because later edits, audits and stops need its
 * stored id and OPTimeStamp. An edit carrying an older OPTimeStamp is refused as a concurrency
 * error.
 */
using System;
using System.Data;
using Brisalin.LANLEVO.PRD.Basics.BaseResources.Constant;
using Brisalin.LANLEVO.PRD.WCF.DataModels;
using Xunit;

namespace Brisalin.LANLEVO.PRD.Service.TATModuleLogic.Tests
{
    public class WagesTests : DatabaseTest
    {
        /// <summary>An empty job-price table, as GetWagesDetailById gives it for a new policy.</summary>
        internal static DataSet NewJobPrices(params (int job, int priceType, decimal count, decimal price)[] rows)
        {
            // Id 0 yields the job-price table's columns with no rows, so the only rows are the
            // ones added below.
            DataSet prices = TATModuleLogic.GetWagesDetailById(0).Data;
            foreach ((int job, int priceType, decimal count, decimal price) in rows)
            {
                AddJobPrice(prices.Tables[0], job, priceType, count, price);
            }
            return prices;
        }

        private static void AddJobPrice(DataTable prices, int job, int priceType, decimal count, decimal price)
        {
            // PriceType decides which pair of stored columns OneCount and OnePrice fill:
            // JobPricesKeepOnlyThePairOfTheirPriceType shows type 3 going to KilnCarNum and
            // CarPricing, type 4 to Weight and WeightPricing, and type 1 to neither.
            AddRow(prices, ("JobsId", job), ("PriceType", priceType), ("OneCount", count), ("OnePrice", price));
        }

        /// <summary>Adds a policy and reads it back from the list, with its id and OPTimeStamp.</summary>
        internal static WagesEntity Add(string name, DateTime month, DataSet prices, int copyId = 0)
        {
            // SalaryType and AuditStatus are fixed here. A nonzero CopyId copies job prices and
            // goods wages from that policy, and prices may then be null, as in the copy test.
            WagesEntity policy = new WagesEntity
            {
                WagesName = name, SalaryType = 2, BeginAccountMonth = month, Remarks = "r", AuditStatus = 0, CopyId = copyId
            };
            Assert.Equal(ServiceResultStatus.Success, TATModuleLogicDAL.AddWages(policy, prices, User).Status);
            // The id and OPTimeStamp come from the stored row, not from the AddWages result.
            return Read(name);
        }

        private static WagesEntity Read(string name)
        {
            // The name filter has to find one row, so each test uses a name no other policy in it
            // shares. The OPTimeStamp read here is the one later edits are checked against.
            DataRow row = Single(TATModuleLogic.GetWages(new WagesEntity { WagesName = name }, User).Data.Tables[0]);
            return new WagesEntity
            {
                WagesID = Convert.ToInt32(row["WagesID"]), WagesName = (string)row["WagesName"],
                SalaryType = Convert.ToInt32(row["SalaryType"]), BeginAccountMonth = (DateTime)row["BeginAccountMonth"],
                Remarks = row["Remarks"] as string, AuditStatus = Convert.ToInt32(row["AuditStatus"]),
                OPTimeStamp = (DateTime)row["OPTimeStamp"]
            };
        }

        private static DataTable JobPrices(int id)
        {
            ServiceResultEntity result = TATModuleLogic.GetWagesDetailById(id);
            Assert.Equal(ServiceResultStatus.Success, result.Status);
            return result.Data.Tables[0];
        }

        /// <summary>
        /// Goods wages belong to one job within one policy, so both ids are needed to read or save
        /// them.
        /// </summary>
        private static DataTable GoodsWages(int id, int job)
        {
            ServiceResultEntity result = TATModuleLogic.GetWagesGoodsDetail(id, job);
            Assert.Equal(ServiceResultStatus.Success, result.Status);
            return result.Data.Tables[0];
        }

        internal static ServiceResultEntity AddGoodsWages(int id, int job, params decimal[] wages)
        {
            DataTable goodsWages = GoodsWages(id, job);
            // Goods ids run from 1 to wages.Length, so wages (1.2, 1.5) give goods 1 a wage of 1.2
            // and goods 2 a wage of 1.5. Every row gets 10 pieces and a public wage of 0.5.
            for (int goods = 1; goods <= wages.Length; goods++)
            {
                AddRow(goodsWages, ("GoodsID", goods), ("PieceNum", 10m), ("Wages", wages[goods - 1]), ("PublicWages", 0.5m));
            }
            // The result is returned unchecked so callers can assert its Message.
            return TATModuleLogicDAL.EditWagesGoodsDetail(id, job, goodsWages.DataSet, User);
        }

        [Fact]
        public void PolicyIsAddedWithItsJobPricesListedEditedApprovedAndStopped()
        {
            WagesEntity policy = Add("工价", Month, NewJobPrices((1, 3, 2m, 15.5m), (2, 4, 50m, 12m)));

            DataTable prices = JobPrices(policy.WagesID);
            Assert.Equal(2, prices.Rows.Count);
            Assert.Equal(15.5m, Convert.ToDecimal(prices.Select("JobsID = 1")[0]["OnePrice"]));
            Assert.Equal(50m, Convert.ToDecimal(prices.Select("JobsID = 2")[0]["OneCount"]));

            // One row is edited, one deleted and one added, so the save must apply all three kinds
            // of change. Afterwards there are two rows: job 1 at 16 and job 3, with job 2 gone.
            prices.Select("JobsID = 1")[0]["OnePrice"] = 16m;
            prices.Select("JobsID = 2")[0].Delete();
            AddJobPrice(prices, 3, 3, 1m, 9m);
            policy.WagesName = "工价二";
            Assert.Equal(ServiceResultStatus.Success, TATModuleLogicDAL.EditWages(policy, prices.DataSet, User).Status);
            prices = JobPrices(policy.WagesID);
            Assert.Equal(2, prices.Rows.Count);
            Assert.Equal(16m, Convert.ToDecimal(prices.Select("JobsID = 1")[0]["OnePrice"]));

            WagesEntity read = Read("工价二");
            read.AuditStatus = 1;
            Assert.Equal(ServiceResultStatus.Success, TATModuleLogicDAL.AuditWages(read, User).Status);
            // Filtering on AuditStatus 1 finds only the approved policy, and its Auditor is the
            // current user.
            Assert.Equal(User.UserID, Convert.ToInt32(Single(TATModuleLogic.GetWages(new WagesEntity { AuditStatus = 1 }, User).Data.Tables[0])["Auditor"]));

            Assert.Equal(ServiceResultStatus.Success, TATModuleLogicDAL.StopWages(Read("工价二"), User).Status);
            // The stopped policy is still listed, now with ValueFlag 0.
            Assert.Equal(0, Convert.ToInt32(Single(TATModuleLogic.GetWages(new WagesEntity(), User).Data.Tables[0])["ValueFlag"]));
        }

        [Fact]
        public void GoodsWagesOfAJobAreAddedEditedAndDeleted()
        {
            WagesEntity policy = Add("产品工价", Month, NewJobPrices((1, 1, 0m, 0m)));

            ServiceResultEntity added = AddGoodsWages(policy.WagesID, 1, 1.2m, 1.5m);
            Assert.Equal(ServiceResultStatus.Success, added.Status);
            Assert.Equal("产品工价明细新建成功。", added.Message);
            DataTable goodsWages = GoodsWages(policy.WagesID, 1);
            Assert.Equal(2, goodsWages.Rows.Count);
            Assert.Equal("坐便器", goodsWages.Select("GoodsID = 1")[0]["GoodsName"]);

            goodsWages.Select("GoodsID = 1")[0]["Wages"] = 1.3m;
            goodsWages.Select("GoodsID = 2")[0].Delete();
            Assert.Equal(ServiceResultStatus.Success, TATModuleLogicDAL.EditWagesGoodsDetail(policy.WagesID, 1, goodsWages.DataSet, User).Status);
            Assert.Equal(1.3m, Convert.ToDecimal(Single(GoodsWages(policy.WagesID, 1))["Wages"]));

            // Saving a freshly read table that has no changes is reported as a warning, with the
            // same text as a missing or changed record.
            ServiceResultEntity nothing = TATModuleLogicDAL.EditWagesGoodsDetail(policy.WagesID, 1, GoodsWages(policy.WagesID, 1).DataSet, User);
            Assert.Equal(ServiceResultStatus.Warning, nothing.Status);
            Assert.Equal("产品工价明细新建失败，数据不存在或已被他人修改。", nothing.Message);
        }

        [Fact]
        public void JobPricesKeepOnlyThePairOfTheirPriceType()
        {
            WagesEntity policy = Add("计价方式", Month, NewJobPrices((1, 3, 2m, 15.5m), (2, 1, 7m, 7m)));
            // Type 3 stores 2 and 15.5 in the kiln car columns and leaves both weight columns
            // null.
            Assert.Equal(1L, Scalar("select count(*) from TP_TAT_WagesDetail where JobsID = 1 and KilnCarNum = 2 and CarPricing = 15.5 and Weight is null and WeightPricing is null"));
            Assert.Equal(1L, Scalar("select count(*) from TP_TAT_WagesDetail where JobsID = 2 and coalesce(KilnCarNum, CarPricing, Weight, WeightPricing) is null"));
            // Reading back a type-1 job gives DBNull for OneCount, because neither pair was
            // stored.
            Assert.Equal(DBNull.Value, JobPrices(policy.WagesID).Select("JobsID = 2")[0]["OneCount"]);

            DataTable prices = JobPrices(policy.WagesID);
            prices.Select("JobsID = 1")[0]["PriceType"] = 4;
            prices.Select("JobsID = 1")[0]["OneCount"] = 50m;
            prices.Select("JobsID = 1")[0]["OnePrice"] = 12m;
            // Changing job 1 from type 3 to type 4 must move 50 and 12 into the weight columns and
            // clear the kiln car pair.
            ServiceResultEntity saved = TATModuleLogicDAL.EditWagesDetail(policy.WagesID, prices.DataSet, User, null);

            Assert.Equal("工价策略明细新建成功。", saved.Message);
            Assert.Equal(1L, Scalar("select count(*) from TP_TAT_WagesDetail where JobsID = 1 and Weight = 50 and WeightPricing = 12 and KilnCarNum is null and CarPricing is null"));
        }

        [Fact]
        public void AddWithCopyIdCopiesTheJobPricesAndGoodsWages()
        {
            WagesEntity source = Add("源工价", Month, NewJobPrices((1, 3, 2m, 15.5m), (2, 4, 50m, 12m)));
            AddGoodsWages(source.WagesID, 1, 1.2m, 1.5m);

            // No job prices are passed; everything the copy has comes from the source policy.
            WagesEntity copy = Add("复制工价", Month, null, source.WagesID);

            Assert.Equal(2, JobPrices(copy.WagesID).Rows.Count);
            DataTable goodsWages = GoodsWages(copy.WagesID, 1);
            Assert.Equal(2, goodsWages.Rows.Count);
            Assert.Equal(1.5m, Convert.ToDecimal(goodsWages.Select("GoodsID = 2")[0]["Wages"]));
            Assert.Equal(10m, Convert.ToDecimal(goodsWages.Select("GoodsID = 2")[0]["PieceNum"]));
        }

        [Fact]
        public void EditWithAStaleOPTimeStampIsAConcurrencyErrorAndKeepsTheJobPrices()
        {
            WagesEntity policy = Add("并发工价", Month, NewJobPrices((1, 3, 2m, 15.5m)));
            DateTime stale = policy.OPTimeStamp;
            // An empty table holds no row changes, so job 1 stays, but this save makes the earlier
            // timestamp stale.
            Assert.Equal(ServiceResultStatus.Success, TATModuleLogicDAL.EditWages(policy, NewJobPrices(), User).Status);

            policy.OPTimeStamp = stale;
            ServiceResultEntity result = TATModuleLogicDAL.EditWages(policy, NewJobPrices((2, 3, 1m, 1m)), User);

            Assert.Equal(ServiceResultStatus.ConcurrencyError, result.Status);
            // The refused edit left the job prices as they were, so job 2 was not added.
            Assert.Equal(1, Single(JobPrices(policy.WagesID)).Field<int>("JobsID"));
        }

        [Fact]
        public void AuditRefusesAStartBeforeSettlementAndASecondPolicyOfTheSameKindAndMonth()
        {
            // The shared check is given a factory for a policy with no job prices and the audit
            // call to test.
            AssertAuditRefusals((name, month) => Add(name, month, NewJobPrices()), TATModuleLogicDAL.AuditWages);
        }

        [Fact]
        public void StopRemovesTheJobPricesAndGoodsWages()
        {
            WagesEntity policy = Add("停用工价", Month, NewJobPrices((1, 3, 2m, 15.5m)));
            AddGoodsWages(policy.WagesID, 1, 1.2m);

            Assert.Equal(ServiceResultStatus.Success, TATModuleLogicDAL.StopWages(policy, User).Status);

            // Whole tables are counted, so no other policy's rows may be present here.
            Assert.Equal(0L, Scalar("select count(*) from TP_TAT_WagesDetail"));
            Assert.Equal(0L, Scalar("select count(*) from TP_TAT_WagesGoodsDetail"));
        }
    }
}
