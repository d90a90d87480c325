/*
 * Exercises progress policies, whose details are one row per job in a single table. Add saves a
 * policy and reads it back by name. Read takes a whole filter entity, so tests can also look
 * policies up by month, part of the name or audit status. AddDetails appends one row per job and
 * saves the table's DataSet through EditProgressDetail. The tests cover the full lifecycle,
 * copying, a stale timestamp and audit refusals.
 */
using System;
using System.Data;
using Brisalin.LANLEVO.PRD.Basics.BaseResources.Constant;
using Brisalin.LANLEVO.PRD.WCF.DataModels;
using Xunit;

namespace Brisalin.LANLEVO.PRD.Service.TATModuleLogic.Tests
{
    public class ProgressTests : DatabaseTest
    {
        /// <summary>Adds a policy and reads it back from the list, with its id and OPTimeStamp.</summary>
        internal static ProgressEntity Add(string name, DateTime month, int copyId = 0)
        {
            ProgressEntity policy = new ProgressEntity
            {
                ProgressName = name, SalaryType = 1, BeginAccountMonthStart = month, Remarks = "r", AuditStatus = 0, CopyId = copyId
            };
            Assert.Equal(ServiceResultStatus.Success, TATModuleLogicDAL.AddProgress(policy, User).Status);
            return Read(new ProgressEntity { ProgressName = name });
        }

        private static ProgressEntity Read(ProgressEntity filter)
        {
            DataRow row = Single(TATModuleLogic.GetProgress(filter, User).Data.Tables[0]);
            return new ProgressEntity
            {
                ProgressID = Convert.ToInt32(row["ProgressID"]), ProgressName = (string)row["ProgressName"],
                SalaryType = Convert.ToInt32(row["SalaryType"]), BeginAccountMonthStart = (DateTime)row["BeginAccountMonth"],
                Remarks = row["Remarks"] as string, AuditStatus = Convert.ToInt32(row["AuditStatus"]),
                OPTimeStamp = (DateTime)row["OPTimeStamp"]
            };
        }

        private static DataTable Details(int id)
        {
            return TATModuleLogic.GetProgressDetailById(id).Data.Tables[0];
        }

        internal static void AddDetails(int id, params int[] jobs)
        {
            DataTable details = Details(id);
            foreach (int job in jobs)
            {
                // BaseAmount is ten times the job number, so job 2 gets 20, which the copy test
                // checks.
                AddRow(details, ("JobsId", job), ("BaseAmount", 10m * job), ("IsEnd", 1));
            }
            // The table's owning DataSet is what EditProgressDetail takes.
            Assert.Equal(ServiceResultStatus.Success, TATModuleLogicDAL.EditProgressDetail(id, details.DataSet, User).Status);
        }

        [Fact]
        public void PolicyIsAddedDetailedListedUpdatedApprovedAndStopped()
        {
            ProgressEntity policy = Add("进度考核", Month);

            AddDetails(policy.ProgressID, 1, 2);
            DataTable details = Details(policy.ProgressID);
            Assert.Equal(2, details.Rows.Count);
            // IsEnd is cleared to DBNull and comes back as 0, so a null IsEnd is stored as 0.
            details.Select("JobsID = 1")[0]["IsEnd"] = DBNull.Value;
            details.Select("JobsID = 2")[0].Delete();
            ServiceResultEntity saved = TATModuleLogicDAL.EditProgressDetail(policy.ProgressID, details.DataSet, User);
            Assert.Equal("进度考核明细保存成功。", saved.Message);
            Assert.Equal(0, Convert.ToInt32(Single(Details(policy.ProgressID))["IsEnd"]));

            policy.ProgressName = "进度考核二";
            Assert.Equal(ServiceResultStatus.Success, TATModuleLogicDAL.UpdateProgress(policy, User).Status);
            // The filter gives the month and only part of the new name, and still finds the
            // renamed policy.
            ProgressEntity read = Read(new ProgressEntity { BeginAccountMonthStart = Month, ProgressName = "二" });

            read.AuditStatus = 1;
            Assert.Equal(ServiceResultStatus.Success, TATModuleLogicDAL.AuditProgress(read, User).Status);
            // Reading again after the audit gives the current OPTimeStamp for the stop call.
            read = Read(new ProgressEntity { AuditStatus = 1 });

            Assert.Equal(ServiceResultStatus.Success, TATModuleLogicDAL.StopProgress(read, User).Status);
            Assert.Equal(0, Convert.ToInt32(Single(TATModuleLogic.GetProgress(new ProgressEntity(), User).Data.Tables[0])["ValueFlag"]));
            // After stopping, the policy's details give NoData.
            Assert.Equal(ServiceResultStatus.NoData, TATModuleLogic.GetProgressDetailById(policy.ProgressID).Status);
        }

        [Fact]
        public void AddWithCopyIdCopiesTheDetailRows()
        {
            ProgressEntity source = Add("源进度", Month);
            AddDetails(source.ProgressID, 1, 2);

            ProgressEntity copy = Add("复制进度", Month, source.ProgressID);

            DataTable copied = Details(copy.ProgressID);
            Assert.Equal(2, copied.Rows.Count);
            Assert.Equal(20m, Convert.ToDecimal(copied.Select("JobsID = 2")[0]["BaseAmount"]));
        }

        [Fact]
        public void UpdateWithAStaleOPTimeStampIsAConcurrencyError()
        {
            ProgressEntity policy = Add("并发进度", Month);
            DateTime stale = policy.OPTimeStamp;
            Assert.Equal(ServiceResultStatus.Success, TATModuleLogicDAL.UpdateProgress(policy, User).Status);

            policy.OPTimeStamp = stale;
            policy.ProgressName = "改不了";

            Assert.Equal(ServiceResultStatus.ConcurrencyError, TATModuleLogicDAL.UpdateProgress(policy, User).Status);
            // An empty filter lists every policy, and this test adds only one, so the refused
            // rename left the old name.
            Assert.Equal("并发进度", Read(new ProgressEntity()).ProgressName);
        }

        [Fact]
        public void AuditRefusesAStartBeforeSettlementAndASecondPolicyOfTheSameKindAndMonth()
        {
            AssertAuditRefusals((name, month) => Add(name, month), TATModuleLogicDAL.AuditProgress);
        }
    }
}
