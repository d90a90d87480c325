using System;
using System.Data;
using Brisalin.LANLEVO.PRD.Basics.BaseResources.Constant;
using Brisalin.LANLEVO.PRD.WCF.DataModels;
using Xunit;

namespace Brisalin.LANLEVO.PRD.Service.TATModuleLogic.Tests
{
    public class BasicSalaryTests : DatabaseTest
    {
        /// <summary>Adds a policy and reads it back from the list, with its id and OPTimeStamp.</summary>
        internal static BasicSalaryEntity Add(string name, DateTime month, int copyId = 0)
        {
            BasicSalaryEntity policy = new BasicSalaryEntity
            {
                BasicSalaryName = name, SalaryType = 1, BeginAccountMonth = month, Remarks = "r", AuditStatus = 0, CopyId = copyId
            };
            Assert.Equal(ServiceResultStatus.Success, TATModuleLogicDAL.AddBasicSalary(policy, User).Status);
            return Read(name);
        }

        private static BasicSalaryEntity Read(string name)
        {
            DataRow row = Single(TATModuleLogic.GetBasicSalary(new BasicSalaryEntity { BasicSalaryName = name }, User).Data.Tables[0]);
            return new BasicSalaryEntity
            {
                BasicSalaryID = Convert.ToInt32(row["BasicSalaryID"]), BasicSalaryName = (string)row["BasicSalaryName"],
                SalaryType = Convert.ToInt32(row["SalaryType"]), BeginAccountMonth = (DateTime)row["BeginAccountMonth"],
                Remarks = row["Remarks"] as string, AuditStatus = Convert.ToInt32(row["AuditStatus"]),
                OPTimeStamp = (DateTime)row["OPTimeStamp"]
            };
        }

        private static DataTable Details(int id)
        {
            ServiceResultEntity result = TATModuleLogic.GetBasicSalaryDetailById(id, User);
            Assert.Equal(ServiceResultStatus.Success, result.Status);
            return result.Data.Tables[0];
        }

        /// <summary>
        /// Jobs are numbered from 1 in salary order, so (3000, 3500) gives job 1 3000 and job 2
        /// 3500. Subsidy and minimum salary are the same for each job.
        /// </summary>
        internal static void AddDetails(int id, params decimal[] salaries)
        {
            DataSet details = Details(id).DataSet;
            for (int job = 1; job <= salaries.Length; job++)
            {
                AddRow(details.Tables[0], ("JobsId", job), ("BasicSalary", salaries[job - 1]), ("Subsidy", 100m), ("MinimumSalary", 2000m));
            }
            Assert.Equal(ServiceResultStatus.Success, TATModuleLogicDAL.EditBasicSalaryDetail(id, details, User, null).Status);
        }

        [Fact]
        public void PolicyIsAddedDetailedListedUpdatedApprovedAndStopped()
        {
            BasicSalaryEntity policy = Add("基本工资", Month);

            AddDetails(policy.BasicSalaryID, 3000m, 3500m);
            DataTable details = Details(policy.BasicSalaryID);
            Assert.Equal(2, details.Rows.Count);
            // Set the salary before the job, because after JobsID becomes 3 the JobsID = 1 select
            // finds nothing.
            details.Select("JobsID = 1")[0]["BasicSalary"] = 3100m;
            details.Select("JobsID = 1")[0]["JobsId"] = 3;
            details.Select("JobsID = 2")[0].Delete();
            ServiceResultEntity edited = TATModuleLogicDAL.EditBasicSalaryDetail(policy.BasicSalaryID, details.DataSet, User, null);
            Assert.Equal("基本工资策略新建成功。", edited.Message);
            DataRow kept = Single(Details(policy.BasicSalaryID));
            Assert.Equal(3100m, Convert.ToDecimal(kept["BasicSalary"]));
            // The edited job id is saved, not only the amount.
            Assert.Equal(3, Convert.ToInt32(kept["JobsID"]));

            policy.BasicSalaryName = "基本工资二";
            Assert.Equal(ServiceResultStatus.Success, TATModuleLogicDAL.UpdateBasicSalary(policy, User).Status);
            // Reads again so the audit sends the OPTimeStamp stored by the update.
            BasicSalaryEntity read = Read("基本工资二");

            read.AuditStatus = 1;
            Assert.Equal(ServiceResultStatus.Success, TATModuleLogicDAL.AuditBasicSalary(read, User).Status);
            DataRow approved = Single(TATModuleLogic.GetBasicSalary(new BasicSalaryEntity { AuditStatus = 1 }, User).Data.Tables[0]);
            Assert.Equal(new DateTime(2026, 12, 1), approved["AuditlDate"]);

            // Stop sends a freshly read policy with its current OPTimeStamp.
            Assert.Equal(ServiceResultStatus.Success, TATModuleLogicDAL.StopBasicSalary(Read("基本工资二"), User).Status);
            Assert.Equal(0, Convert.ToInt32(Single(TATModuleLogic.GetBasicSalary(new BasicSalaryEntity(), User).Data.Tables[0])["ValueFlag"]));
            // After a stop the details still load, with no rows, and none remain in the table.
            Assert.Equal(0, Details(policy.BasicSalaryID).Rows.Count);
            Assert.Equal(0L, Scalar("select count(*) from TP_TAT_BasicSalaryDetail"));
        }

        [Fact]
        public void AddWithCopyIdCopiesTheDetailRows()
        {
            BasicSalaryEntity source = Add("源基本工资", Month);
            AddDetails(source.BasicSalaryID, 3000m, 3500m);

            // The copy id makes the add copy the source's detail rows.
            BasicSalaryEntity copy = Add("复制基本工资", Month, source.BasicSalaryID);

            DataTable copied = Details(copy.BasicSalaryID);
            Assert.Equal(2, copied.Rows.Count);
            Assert.Equal(3500m, Convert.ToDecimal(copied.Select("JobsID = 2")[0]["BasicSalary"]));
        }

        [Fact]
        public void UpdateWithAStaleOPTimeStampIsAConcurrencyError()
        {
            BasicSalaryEntity policy = Add("并发基本工资", Month);
            DateTime stale = policy.OPTimeStamp;
            // The successful update replaces the stored stamp, so stale is out of date from here
            // on.
            Assert.Equal(ServiceResultStatus.Success, TATModuleLogicDAL.UpdateBasicSalary(policy, User).Status);

            policy.OPTimeStamp = stale;
            policy.BasicSalaryName = "改不了";
            ServiceResultEntity result = TATModuleLogicDAL.UpdateBasicSalary(policy, User);

            Assert.Equal(ServiceResultStatus.ConcurrencyError, result.Status);
            // The refused update left the name unchanged.
            Assert.Equal("并发基本工资", Read("并发基本工资").BasicSalaryName);
        }

        [Fact]
        public void AuditRefusesAStartBeforeSettlementAndASecondPolicyOfTheSameKindAndMonth()
        {
            AssertAuditRefusals((name, month) => Add(name, month), TATModuleLogicDAL.AuditBasicSalary);
        }
    }
}
