/*
 * Tests the administration policy through the service layer against the test database: adding,
 * copying, editing details, updating, approving, stopping and the refused approvals. Add stores a
 * policy and reads it back with Read, which maps the one matching list row to an entity. That
 * gives later calls the id and OPTimeStamp they need. AddDetails edits the table that the
 * read-by-id returns and saves its DataSet. DatabaseTest empties the policy tables after each
 * test, so each test sees only the rows it makes.
 */
using System;
using System.Data;
using Brisalin.LANLEVO.PRD.Basics.BaseResources.Constant;
using Brisalin.LANLEVO.PRD.WCF.DataModels;
using Xunit;

namespace Brisalin.LANLEVO.PRD.Service.TATModuleLogic.Tests
{
    public class AdministrationTests : DatabaseTest
    {
        /// <summary>Adds a policy and reads it back from the list, with its id and OPTimeStamp.</summary>
        internal static AdministrationEntity Add(string name, DateTime month, int type = 1, int copyId = 0)
        {
            // SalaryType is fixed at 1 and AuditStatus 0 leaves the policy unapproved. A non-zero
            // copyId adds it as a copy of that policy, whose detail rows the copy test expects to
            // find under the new one.
            AdministrationEntity policy = new AdministrationEntity
            {
                AdministrationName = name, SalaryType = 1, AdministrationType = type, BeginAccountMonthStart = month,
                Remarks = "r", AuditStatus = 0, CopyId = copyId
            };
            Assert.Equal(ServiceResultStatus.Success, TATModuleLogicDAL.AddAdministration(policy, User).Status);
            // Names are unique within a test, so the name filter matches exactly one row; Single
            // fails on none or several.
            return Read(new AdministrationEntity { AdministrationName = name });
        }

        private static AdministrationEntity Read(AdministrationEntity filter)
        {
            // The list names the start month BeginAccountMonth, while the entity holds it in
            // BeginAccountMonthStart.
            DataRow row = Single(TATModuleLogic.GetAdministration(filter, User).Data.Tables[0]);
            return new AdministrationEntity
            {
                AdministrationID = Convert.ToInt32(row["AdministrationID"]), AdministrationName = (string)row["AdministrationName"],
                SalaryType = Convert.ToInt32(row["SalaryType"]), AdministrationType = Convert.ToInt32(row["AdministrationType"]),
                BeginAccountMonthStart = (DateTime)row["BeginAccountMonth"], Remarks = row["Remarks"] as string,
                AuditStatus = Convert.ToInt32(row["AuditStatus"]), OPTimeStamp = (DateTime)row["OPTimeStamp"]
            };
        }

        private static DataTable Details(int id)
        {
            return TATModuleLogic.GetAdminDetailEntityById(id).Data.Tables[0];
        }

        internal static void AddDetails(int id, params int[] jobs)
        {
            DataTable details = Details(id);
            foreach (int job in jobs)
            {
                // Each job gets a BaseAmount of ten times its id, so job 2 gets 20.
                AddRow(details, ("JobsId", job), ("BaseAmount", 10m * job));
            }
            // The table's own DataSet is sent, so the new rows travel as added rows.
            Assert.Equal(ServiceResultStatus.Success, TATModuleLogicDAL.EditAdminDetail(id, details.DataSet, User).Status);
        }

        [Fact]
        public void PolicyIsAddedDetailedListedUpdatedApprovedAndStopped()
        {
            AdministrationEntity policy = Add("行政考核", Month, 2);

            AddDetails(policy.AdministrationID, 1, 2);
            DataTable details = Details(policy.AdministrationID);
            // New detail rows come back with IsEnd 0.
            Assert.Equal(0, Convert.ToInt32(details.Select("JobsID = 1")[0]["IsEnd"]));
            details.Select("JobsID = 1")[0]["BaseAmount"] = 15m;
            // Together with the amount change and the deletion below, one save carries both a
            // modified row and a deleted row.
            details.Select("JobsID = 1")[0]["JobsId"] = 3;
            details.Select("JobsID = 2")[0].Delete();
            ServiceResultEntity saved = TATModuleLogicDAL.EditAdminDetail(policy.AdministrationID, details.DataSet, User);
            Assert.Equal("行政考核明细保存成功。", saved.Message);
            // Only the edited row remains, now job 3 at 15, and the read gives it the job name.
            DataRow kept = Single(Details(policy.AdministrationID));
            Assert.Equal(15m, Convert.ToDecimal(kept["BaseAmount"]));
            Assert.Equal("包装工", kept["JobsName"]);

            policy.AdministrationName = "行政考核二";
            policy.AdministrationType = 3;
            Assert.Equal(ServiceResultStatus.Success, TATModuleLogicDAL.UpdateAdministration(policy, User).Status);
            // Reading again picks up the OPTimeStamp the update left, which the approval needs.
            // Month is used here as the upper bound of the start month.
            AdministrationEntity read = Read(new AdministrationEntity { AdministrationType = 3, BeginAccountMonthEnd = Month });

            read.AuditStatus = 1;
            Assert.Equal(ServiceResultStatus.Success, TATModuleLogicDAL.AuditAdministration(read, User).Status);
            // Read again for the current OPTimeStamp before stopping.
            read = Read(new AdministrationEntity { AuditStatus = 1 });

            Assert.Equal(ServiceResultStatus.Success, TATModuleLogicDAL.StopAdministration(read, User).Status);
            // A stopped policy stays in the list with ValueFlag 0, while its details no longer
            // come back.
            Assert.Equal(0, Convert.ToInt32(Single(TATModuleLogic.GetAdministration(new AdministrationEntity(), User).Data.Tables[0])["ValueFlag"]));
            Assert.Equal(ServiceResultStatus.NoData, TATModuleLogic.GetAdminDetailEntityById(policy.AdministrationID).Status);
        }

        [Fact]
        public void AddWithCopyIdCopiesTheDetailRows()
        {
            AdministrationEntity source = Add("源行政", Month);
            AddDetails(source.AdministrationID, 1, 2);

            AdministrationEntity copy = Add("复制行政", Month, copyId: source.AdministrationID);

            DataTable copied = Details(copy.AdministrationID);
            // The copy has the source's two rows with their amounts, so job 1 keeps 10.
            Assert.Equal(2, copied.Rows.Count);
            Assert.Equal(10m, Convert.ToDecimal(copied.Select("JobsID = 1")[0]["BaseAmount"]));
        }

        [Fact]
        public void UpdateWithAStaleOPTimeStampIsAConcurrencyError()
        {
            AdministrationEntity policy = Add("并发行政", Month);
            DateTime stale = policy.OPTimeStamp;
            // The first update uses the OPTimeStamp that Add read and succeeds. Replaying that
            // timestamp afterwards is refused, and the stored name is unchanged.
            Assert.Equal(ServiceResultStatus.Success, TATModuleLogicDAL.UpdateAdministration(policy, User).Status);

            policy.OPTimeStamp = stale;
            policy.AdministrationName = "改不了";

            Assert.Equal(ServiceResultStatus.ConcurrencyError, TATModuleLogicDAL.UpdateAdministration(policy, User).Status);
            Assert.Equal("并发行政", Read(new AdministrationEntity()).AdministrationName);
        }

        [Fact]
        public void AuditRefusesAStartBeforeSettlementAndASecondPolicyOfTheSameKindTypeAndMonth()
        {
            // Runs the shared -999 and -998 refusal checks with this policy kind; Add's default
            // type is 1.
            AssertAuditRefusals((name, month) => Add(name, month), TATModuleLogicDAL.AuditAdministration);

            // A type 2 policy for the same Month is approved even though a type 1 one already is,
            // so the -998 check compares the type as well as the month.
            AdministrationEntity otherType = Add("另一类", Month, 2);
            otherType.AuditStatus = 1;
            Assert.Equal(ServiceResultStatus.Success, TATModuleLogicDAL.AuditAdministration(otherType, User).Status);
        }
    }
}
