/*
 * Exercises quality policies, whose details come in two tables: job rows in table 0 and goods rows
 * in table 1, tied to a job by JobsId. AddDetails fetches both tables, adds one job row and a
 * goods row per goods id with fixed rates, and saves through EditQualityDetail. The tests cover
 * the lifecycle and detail edits in which deleting a job row removes its goods rows. They also
 * cover copying both tables, a stale timestamp, audit refusal and the month-range filters of
 * GetQuality.
 */
using System;
using System.Data;
using Brisalin.LANLEVO.PRD.Basics.BaseResources.Constant;
using Brisalin.LANLEVO.PRD.WCF.DataModels;
using Xunit;

namespace Brisalin.LANLEVO.PRD.Service.TATModuleLogic.Tests
{
    public class QualityTests : DatabaseTest
    {
        /// <summary>Adds a policy and reads it back from the list, with its id and OPTimeStamp.</summary>
        private static QualityEntity Add(string name, DateTime month, int copyId = 0)
        {
            QualityEntity policy = new QualityEntity
            {
                QualityName = name, SalaryType = 1, BeginAccountMonthStart = month, Remarks = "r", AuditStatus = 0, CopyId = copyId
            };
            Assert.Equal(ServiceResultStatus.Success, TATModuleLogicDAL.AddQuality(policy, User).Status);
            return Read(name);
        }

        private static QualityEntity Read(string name)
        {
            DataRow row = Single(TATModuleLogic.GetQuality(new QualityEntity { QualityName = name }, User).Data.Tables[0]);
            return new QualityEntity
            {
                QualityID = Convert.ToInt32(row["QualityID"]), QualityName = (string)row["QualityName"],
                SalaryType = Convert.ToInt32(row["SalaryType"]), BeginAccountMonthStart = (DateTime)row["BeginAccountMonth"],
                Remarks = row["Remarks"] as string, AuditStatus = Convert.ToInt32(row["AuditStatus"]),
                OPTimeStamp = (DateTime)row["OPTimeStamp"]
            };
        }

        /// <summary>Detail rows of one job and goods rows of it, saved through EditQualityDetail.</summary>
        private static ServiceResultEntity AddDetails(int id, int job, params int[] goods)
        {
            DataSet details = TATModuleLogic.GetQualityDetailById(id).Data;
            // Each call adds one job row at BaseAmount 100; goods rows repeat the job id so they
            // belong to that row.
            AddRow(details.Tables[0], ("JobsId", job), ("BaseAmount", 100m));
            foreach (int item in goods)
            {
                AddRow(details.Tables[1], ("JobsId", job), ("GoodsID", item), ("ComplianceRate", 0.95m), ("IncrementSeed", 0.01m), ("IncrementAmount", 5m));
            }
            // The result is returned so the caller can check the message.
            return TATModuleLogicDAL.EditQualityDetail(id, details, User);
        }

        [Fact]
        public void PolicyIsAddedDetailedListedUpdatedApprovedAndStopped()
        {
            QualityEntity policy = Add("质量考核", Month);
            // A new policy has no details yet, so the detail query gives NoData.
            Assert.Equal(ServiceResultStatus.NoData, TATModuleLogic.GetQualityDetailById(policy.QualityID).Status);

            ServiceResultEntity saved = AddDetails(policy.QualityID, 1, 1, 2);
            Assert.Equal("质量考核明细保存成功。", saved.Message);
            ServiceResultEntity details = TATModuleLogic.GetQualityDetailById(policy.QualityID);
            Assert.Equal(ServiceResultStatus.Success, details.Status);
            // IsEnd, never set by AddDetails, comes back as 0.
            Assert.Equal(0, Convert.ToInt32(Single(details.Data.Tables[0])["IsEnd"]));
            Assert.Equal(2, details.Data.Tables[1].Rows.Count);

            policy.QualityName = "质量考核二";
            policy.Remarks = "改";
            Assert.Equal(ServiceResultStatus.Success, TATModuleLogicDAL.UpdateQuality(policy, User).Status);
            QualityEntity read = Read("质量考核二");
            Assert.Equal("改", read.Remarks);
            // The update keeps BeginAccountMonthStart as it was.
            Assert.Equal(Month, read.BeginAccountMonthStart);

            read.AuditStatus = 1;
            Assert.Equal(ServiceResultStatus.Success, TATModuleLogicDAL.AuditQuality(read, User).Status);
            Assert.Equal(ServiceResultStatus.Success, TATModuleLogic.GetQuality(new QualityEntity { AuditStatus = 1 }, User).Status);

            Assert.Equal(ServiceResultStatus.Success, TATModuleLogicDAL.StopQuality(Read("质量考核二"), User).Status);
            Assert.Equal(0, Convert.ToInt32(Single(TATModuleLogic.GetQuality(new QualityEntity(), User).Data.Tables[0])["ValueFlag"]));
            // Unlike GetDefectFine on NoData, this result still has Data, with an empty goods
            // table.
            ServiceResultEntity stopped = TATModuleLogic.GetQualityDetailById(policy.QualityID);
            Assert.Equal(ServiceResultStatus.NoData, stopped.Status);
            Assert.Equal(0, stopped.Data.Tables[1].Rows.Count);
        }

        [Fact]
        public void EditDetailSavesGoodsAndDetailRowsAndADeletedDetailRowTakesItsGoodsRows()
        {
            QualityEntity policy = Add("质量明细", Month);
            // Two jobs: job 1 with goods 1 and 2, and job 2 with goods 3.
            AddDetails(policy.QualityID, 1, 1, 2);
            AddDetails(policy.QualityID, 2, 3);

            DataSet details = TATModuleLogic.GetQualityDetailById(policy.QualityID).Data;
            // A cleared BaseAmount is stored as 0.
            details.Tables[0].Select("JobsID = 2")[0]["BaseAmount"] = DBNull.Value;
            // Goods 1 is edited but its job row is then deleted; the delete wins, and only goods 3
            // remains.
            details.Tables[1].Select("GoodsID = 1")[0]["IncrementAmount"] = 8m;
            details.Tables[0].Select("JobsID = 1")[0].Delete();
            Assert.Equal(ServiceResultStatus.Success, TATModuleLogicDAL.EditQualityDetail(policy.QualityID, details, User).Status);

            details = TATModuleLogic.GetQualityDetailById(policy.QualityID).Data;
            Assert.Equal(0m, Convert.ToDecimal(Single(details.Tables[0])["BaseAmount"]));
            Assert.Equal(3, Convert.ToInt32(Single(details.Tables[1])["GoodsID"]));
            // Counting the table directly shows that job 1's goods rows are removed, not just left
            // out of the detail query.
            Assert.Equal(0L, Scalar("select count(*) from TP_TAT_QualityGoodsDetail where JobsID = 1"));
        }

        [Fact]
        public void AddWithCopyIdCopiesTheDetailAndGoodsRows()
        {
            QualityEntity source = Add("源质量", Month);
            AddDetails(source.QualityID, 1, 1, 2);

            QualityEntity copy = Add("复制质量", Month, source.QualityID);

            DataSet copied = TATModuleLogic.GetQualityDetailById(copy.QualityID).Data;
            Assert.Equal(100m, Convert.ToDecimal(Single(copied.Tables[0])["BaseAmount"]));
            // The copy has job 1's row with its BaseAmount and both of its goods rows.
            Assert.Equal(2, copied.Tables[1].Rows.Count);
        }

        [Fact]
        public void UpdateWithAStaleOPTimeStampIsAConcurrencyError()
        {
            QualityEntity policy = Add("并发质量", Month);
            DateTime stale = policy.OPTimeStamp;
            Assert.Equal(ServiceResultStatus.Success, TATModuleLogicDAL.UpdateQuality(policy, User).Status);

            policy.OPTimeStamp = stale;
            policy.QualityName = "改不了";
            ServiceResultEntity result = TATModuleLogicDAL.UpdateQuality(policy, User);

            Assert.Equal(ServiceResultStatus.ConcurrencyError, result.Status);
            Assert.Equal("质量考核信息修改失败，数据不存在或已被他人修改。", result.Message);
        }

        [Fact]
        public void AuditRefusesAStartBeforeSettlementAndASecondPolicyOfTheSameKindAndMonth()
        {
            AssertAuditRefusals((name, month) => Add(name, month), TATModuleLogicDAL.AuditQuality);
        }

        [Fact]
        public void AListFilteredByAMonthRangeGivesOnlyThePoliciesInsideIt()
        {
            Add("一月", new DateTime(2027, 1, 1));
            Add("三月", new DateTime(2027, 3, 1));
            Add("六月", new DateTime(2027, 6, 1));

            QualityEntity range = new QualityEntity { BeginAccountMonthStart = new DateTime(2027, 2, 1), BeginAccountMonthEnd = new DateTime(2027, 4, 1) };
            // Start and end of the range are February and April, so of January, March and June
            // only March matches.
            Assert.Equal("三月", Single(TATModuleLogic.GetQuality(range, User).Data.Tables[0])["QualityName"]);

            range.BeginAccountMonthEnd = null;
            // Without an end, March and June both start on or after February.
            Assert.Equal(2, TATModuleLogic.GetQuality(range, User).Data.Tables[0].Rows.Count);
            range.EndAccountMonthStart = new DateTime(2027, 1, 1);
            // Adding EndAccountMonthStart leaves none of these policies matching.
            Assert.Equal(ServiceResultStatus.NoData, TATModuleLogic.GetQuality(range, User).Status);
        }
    }
}
