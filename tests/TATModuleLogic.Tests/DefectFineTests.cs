/*
 * Exercises the defect-fine policy calls of TATModuleLogicDAL and TATModuleLogic against the
 * database that DatabaseTest provides. Add writes a policy and reads it back by name, so each test
 * holds the stored DefectFineID and OPTimeStamp that later update, audit and stop calls need.
 * AddDetails fetches the detail DataSet of a policy, appends rows to its second table and saves
 * the whole set back. The lifecycle test chains add, detail edit, update, audit and stop on one
 * policy. The other tests cover copying, a stale timestamp, audit refusals and an empty search,
 * and StrategyTests reuses the internal Add and AddDetails.
 */
using System;
using System.Data;
using Brisalin.LANLEVO.PRD.Basics.BaseResources.Constant;
using Brisalin.LANLEVO.PRD.WCF.DataModels;
using Xunit;

namespace Brisalin.LANLEVO.PRD.Service.TATModuleLogic.Tests
{
    public class DefectFineTests : DatabaseTest
    {
        /// <summary>Adds a policy and reads it back from the list, with its id and OPTimeStamp.</summary>
        internal static DefectFineEntity Add(string name, DateTime month, int copyId = 0)
        {
            DefectFineEntity policy = new DefectFineEntity
            {
                DefectFineName = name, SalaryType = 1, DefectFine = 2, FineType = 1, Coefficient = 1.5m,
                BeginAccountMonth = month, Remarks = "r", AuditStatus = 0, CopyId = copyId
            };
            Assert.Equal(ServiceResultStatus.Success, TATModuleLogicDAL.AddDefectFine(policy, User).Status);
            // The result comes from the list rather than from policy, because only the stored row
            // carries the generated DefectFineID and OPTimeStamp.
            return Read(name);
        }

        private static DefectFineEntity Read(string name)
        {
            ServiceResultEntity list = TATModuleLogic.GetDefectFine(new DefectFineEntity { DefectFineName = name }, User);
            DataRow row = Single(list.Data.Tables[0]);
            // Remarks is read with as, so a DBNull column becomes null instead of throwing
            // InvalidCastException as a direct cast would.
            return new DefectFineEntity
            {
                DefectFineID = Convert.ToInt32(row["DefectFineID"]), DefectFineName = (string)row["DefectFineName"],
                SalaryType = Convert.ToInt32(row["SalaryType"]), DefectFine = Convert.ToInt32(row["DefectFine"]),
                FineType = Convert.ToInt32(row["FineType"]), Coefficient = Convert.ToDecimal(row["Coefficient"]),
                BeginAccountMonth = (DateTime)row["BeginAccountMonth"], Remarks = row["Remarks"] as string,
                AuditStatus = Convert.ToInt32(row["AuditStatus"]), OPTimeStamp = (DateTime)row["OPTimeStamp"]
            };
        }

        private static DataSet Details(int id)
        {
            ServiceResultEntity result = TATModuleLogic.GetDefectFineDetailById(id);
            Assert.Equal(ServiceResultStatus.Success, result.Status);
            // Table 0 of the result holds the policy-level row and table 1 the per-goods rows, as
            // the counts 1 and 2 in the lifecycle test show.
            return (DataSet)result.Result;
        }

        internal static void AddDetails(int id, params decimal[] fines)
        {
            DataSet details = Details(id);
            for (int goods = 1; goods <= fines.Length; goods++)
            {
                // Values go in column order: the policy id, 1, the goods number counted from 1,
                // and the fine; AddDetails(id, 12.5m, 8m) adds goods 1 at 12.5 and goods 2 at 8.
                details.Tables[1].Rows.Add(id, 1, goods, fines[goods - 1]);
            }
            // The whole DataSet is sent in one call, so rows added here and any rows already in
            // the set are saved together.
            Assert.Equal(ServiceResultStatus.Success, TATModuleLogicDAL.EditDefectFineDetail(id, details, User).Status);
        }

        [Fact]
        public void PolicyIsAddedDetailedListedUpdatedApprovedAndStopped()
        {
            DefectFineEntity policy = Add("瑕疵扣罚", Month);
            Assert.Equal(0, policy.AuditStatus);

            AddDetails(policy.DefectFineID, 12.5m, 8m);
            DataSet details = Details(policy.DefectFineID);
            Assert.Equal(1, details.Tables[0].Rows.Count);
            Assert.Equal(2, details.Tables[1].Rows.Count);
            // Changing one row and deleting the other before a single save checks that one
            // EditDefectFineDetail call applies both, leaving one row at 20.
            details.Tables[1].Rows[0]["FineAmount"] = 20m;
            details.Tables[1].Rows[1].Delete();
            Assert.Equal(ServiceResultStatus.Success, TATModuleLogicDAL.EditDefectFineDetail(policy.DefectFineID, details, User).Status);
            Assert.Equal(20m, Convert.ToDecimal(Single(Details(policy.DefectFineID).Tables[1])["FineAmount"]));

            policy.DefectFineName = "瑕疵扣罚二";
            policy.Coefficient = 2m;
            ServiceResultEntity updated = TATModuleLogicDAL.UpdateDefectFine(policy, User);
            Assert.Equal(ServiceResultStatus.Success, updated.Status);
            Assert.Equal("缺陷扣罚策略修改成功。", updated.Message);
            DefectFineEntity read = Read("瑕疵扣罚二");
            Assert.Equal(2m, read.Coefficient);
            // The update must move OPTimeStamp on; the stale-timestamp test depends on the old
            // value no longer matching the row.
            Assert.NotEqual(policy.OPTimeStamp, read.OPTimeStamp);

            read.AuditStatus = 1;
            Assert.Equal(ServiceResultStatus.Success, TATModuleLogicDAL.AuditDefectFine(read, User).Status);
            // Filtering on both the id and AuditStatus 1 finds the row only if the audit really
            // changed its status.
            DataRow approved = Single(TATModuleLogic.GetDefectFine(new DefectFineEntity { DefectFineID = read.DefectFineID, AuditStatus = 1 }, User).Data.Tables[0]);
            Assert.Equal(User.UserID, Convert.ToInt32(approved["Auditor"]));
            Assert.Equal(new DateTime(2026, 12, 1), approved["AuditlDate"]);

            // Stop gets the entity from a fresh Read so it carries the row's current OPTimeStamp
            // after the audit.
            Assert.Equal(ServiceResultStatus.Success, TATModuleLogicDAL.StopDefectFine(Read("瑕疵扣罚二"), User).Status);
            // An empty filter still lists the stopped policy, now with ValueFlag 0, while its
            // detail rows are gone.
            Assert.Equal(0, Convert.ToInt32(Single(TATModuleLogic.GetDefectFine(new DefectFineEntity(), User).Data.Tables[0])["ValueFlag"]));
            Assert.Equal(0, Details(policy.DefectFineID).Tables[1].Rows.Count);
        }

        [Fact]
        public void AddWithCopyIdCopiesTheDetailRows()
        {
            DefectFineEntity source = Add("源策略", Month);
            AddDetails(source.DefectFineID, 3m, 4m);

            // Passing the source id as copyId makes the add duplicate the source's detail rows
            // under the new policy.
            DefectFineEntity copy = Add("复制策略", Month, source.DefectFineID);

            DataTable copied = Details(copy.DefectFineID).Tables[1];
            Assert.Equal(2, copied.Rows.Count);
            Assert.Equal(3m, Convert.ToDecimal(copied.Select("GoodsID = 1")[0]["FineAmount"]));
            // The copy keeps goods and amounts, and the source keeps both of its own rows.
            Assert.Equal(2, Details(source.DefectFineID).Tables[1].Rows.Count);
        }

        [Fact]
        public void UpdateWithAStaleOPTimeStampIsAConcurrencyError()
        {
            DefectFineEntity policy = Add("并发策略", Month);
            DateTime stale = policy.OPTimeStamp;
            // This update succeeds and moves the stored OPTimeStamp past stale, so restoring stale
            // below makes the next update miss the row.
            Assert.Equal(ServiceResultStatus.Success, TATModuleLogicDAL.UpdateDefectFine(policy, User).Status);

            policy.OPTimeStamp = stale;
            policy.DefectFineName = "改不了";
            ServiceResultEntity result = TATModuleLogicDAL.UpdateDefectFine(policy, User);

            Assert.Equal(ServiceResultStatus.ConcurrencyError, result.Status);
            Assert.Equal("缺陷扣罚策略修改失败，数据不存在或已被他人修改。", result.Message);
            // The name is unchanged, so the refused update wrote nothing.
            Assert.Equal("并发策略", Read("并发策略").DefectFineName);
        }

        [Fact]
        public void AuditRefusesAStartBeforeSettlementAndASecondPolicyOfTheSameKindAndMonth()
        {
            // AssertAuditRefusals gets a factory that adds a policy for a name and month, and the
            // audit call to try on it.
            AssertAuditRefusals((name, month) => Add(name, month), TATModuleLogicDAL.AuditDefectFine);
        }

        [Fact]
        public void GetDefectFineGivesNoDataWhenNothingMatches()
        {
            // A row exists so that NoData comes from the name filter and not from an empty table.
            Add("有数据", Month);

            ServiceResultEntity result = TATModuleLogic.GetDefectFine(new DefectFineEntity { DefectFineName = "无此策略" }, User);

            Assert.Equal(ServiceResultStatus.NoData, result.Status);
            Assert.Equal("没有取得有效数据。", result.Message);
            // On NoData, Data is null here, so callers must check Status before reading tables.
            Assert.Null(result.Data);
        }
    }
}
