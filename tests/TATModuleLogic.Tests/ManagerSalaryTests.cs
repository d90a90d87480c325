/*
 * Exercises manager-salary policies, whose saves carry a DataSet of manager rows, and the member
 * staff assigned to each manager. Managers fetches a policy's manager rows through GetManagersById
 * and appends staff; tests pass id 0 for a policy not yet saved. Add saves the policy with those
 * rows and reads it back by name for its id and OPTimeStamp. Each stored manager row gets a
 * ManagersID, which ManagersID looks up by staff and AddMembers uses to add members through
 * EditMembers. The tests check that nobody is both manager and member, that a refused save keeps
 * nothing, and that no transaction stays open.
 */
using System;
using System.Data;
using Brisalin.LANLEVO.PRD.Basics.BaseResources.Constant;
using Brisalin.LANLEVO.PRD.Basics.DataAccess;
using Brisalin.LANLEVO.PRD.WCF.DataModels;
using Xunit;

namespace Brisalin.LANLEVO.PRD.Service.TATModuleLogic.Tests
{
    /// <summary>Staff of the reference rows: 张三 (1), 李四 (2), 王五 (3), 赵六 (4).</summary>
    public class ManagerSalaryTests : DatabaseTest
    {
        /// <summary>Manager rows as GetManagersById gives them, with the given staff added.</summary>
        internal static DataSet Managers(int id, params int[] staff)
        {
            // Rows are appended to the table as fetched, so for a saved policy its current
            // managers stay in the set beside the new staff.
            DataSet managers = TATModuleLogic.GetManagersById(id).Data;
            foreach (int person in staff)
            {
                // Every added manager gets SalaryType 1 and SalaryPercent 0.1; a test that needs
                // another percent changes the row afterwards.
                AddRow(managers.Tables[0], ("StaffID", person), ("SalaryType", 1), ("SalaryPercent", 0.1m));
            }
            return managers;
        }

        /// <summary>Adds a policy and reads it back from the list, with its id and OPTimeStamp.</summary>
        internal static ManagerSalaryEntity Add(string name, DateTime month, DataSet managers, int copyId = 0)
        {
            ManagerSalaryEntity policy = new ManagerSalaryEntity
            {
                ManagerSalaryName = name, BeginAccountMonth = month, Remarks = "r", AuditStatus = 0, CopyId = copyId
            };
            Assert.Equal(ServiceResultStatus.Success, TATModuleLogicDAL.AddManagerSalary(policy, managers, User).Status);
            // Reading back by name gives the stored ManagerSalaryID and OPTimeStamp that edit,
            // audit and stop need.
            return Read(name);
        }

        private static ManagerSalaryEntity Read(string name)
        {
            DataRow row = Single(TATModuleLogic.GetManagerSalary(new ManagerSalaryEntity { ManagerSalaryName = name }, User).Data.Tables[0]);
            return new ManagerSalaryEntity
            {
                ManagerSalaryID = Convert.ToInt32(row["ManagerSalaryID"]), ManagerSalaryName = (string)row["ManagerSalaryName"],
                BeginAccountMonth = (DateTime)row["BeginAccountMonth"], Remarks = row["Remarks"] as string,
                AuditStatus = Convert.ToInt32(row["AuditStatus"]), OPTimeStamp = (DateTime)row["OPTimeStamp"]
            };
        }

        internal static int ManagersID(int id, int staff)
        {
            // Select returns an empty array when the staff is not a manager of the policy, and
            // indexing [0] then throws IndexOutOfRangeException.
            return Convert.ToInt32(TATModuleLogic.GetManagersById(id).Data.Tables[0].Select("StaffID = " + staff)[0]["ManagersID"]);
        }

        internal static ServiceResultEntity AddMembers(int id, int managersID, params int[] staff)
        {
            // The members already in the group stay in the table, so the save sends them together
            // with the added staff.
            DataTable members = TATModuleLogic.GetMembers(managersID).Data.Tables[0];
            foreach (int person in staff)
            {
                AddRow(members, ("StaffID", person));
            }
            // The result is returned without an assertion so tests can check a refusal as well as
            // a success.
            return TATModuleLogicDAL.EditMembers(id, managersID, members.DataSet, User);
        }

        [Fact]
        public void PolicyIsAddedWithItsManagersListedEditedApprovedAndStopped()
        {
            ManagerSalaryEntity policy = Add("班组长工资", Month, Managers(0, 1, 4));
            DataTable managers = TATModuleLogic.GetManagersById(policy.ManagerSalaryID).Data.Tables[0];
            Assert.Equal(2, managers.Rows.Count);
            // The listed rows carry OrganizationName even though Managers never sets it.
            Assert.Equal("成型车间", managers.Select("StaffID = 1")[0]["OrganizationName"]);

            managers.Select("StaffID = 1")[0]["SalaryPercent"] = 0.2m;
            managers.Select("StaffID = 4")[0].Delete();
            policy.ManagerSalaryName = "班组长工资二";
            // One EditManagerSalary call saves the rename, the new percent and the deleted row
            // together, leaving only staff 1 at 0.2.
            Assert.Equal(ServiceResultStatus.Success, TATModuleLogicDAL.EditManagerSalary(policy, managers.DataSet, User).Status);
            Assert.Equal(0.2m, Convert.ToDecimal(Single(TATModuleLogic.GetManagersById(policy.ManagerSalaryID).Data.Tables[0])["SalaryPercent"]));

            DataSet added = Managers(policy.ManagerSalaryID, 3);
            // EditManagers saves only the manager rows; with null as the transaction it runs on
            // its own, and the set holds staff 1 and the added 3, hence the count of 2.
            ServiceResultEntity alone = TATModuleLogicDAL.EditManagers(policy.ManagerSalaryID, added, User, null);
            Assert.Equal(ServiceResultStatus.Success, alone.Status);
            Assert.Equal(2, TATModuleLogic.GetManagersById(policy.ManagerSalaryID).Data.Tables[0].Rows.Count);

            ManagerSalaryEntity read = Read("班组长工资二");
            read.AuditStatus = 1;
            Assert.Equal(ServiceResultStatus.Success, TATModuleLogicDAL.AuditManagerSalary(read, User).Status);
            Assert.Equal(ServiceResultStatus.Success, TATModuleLogic.GetManagerSalary(new ManagerSalaryEntity { AuditStatus = 1 }, User).Status);

            Assert.Equal(ServiceResultStatus.Success, TATModuleLogicDAL.StopManagerSalary(Read("班组长工资二"), User).Status);
            Assert.Equal(0, Convert.ToInt32(Single(TATModuleLogic.GetManagerSalary(new ManagerSalaryEntity(), User).Data.Tables[0])["ValueFlag"]));
        }

        [Fact]
        public void MembersOfAGroupAreAddedAndDeleted()
        {
            ManagerSalaryEntity policy = Add("组内成员", Month, Managers(0, 1));
            // group is the ManagersID of staff 1's row, the key that members are stored and
            // fetched under.
            int group = ManagersID(policy.ManagerSalaryID, 1);

            ServiceResultEntity added = AddMembers(policy.ManagerSalaryID, group, 2, 3);
            Assert.Equal(ServiceResultStatus.Success, added.Status);
            Assert.Equal("管理组内成员编辑成功。", added.Message);
            DataTable members = TATModuleLogic.GetMembers(group).Data.Tables[0];
            Assert.Equal(2, members.Rows.Count);

            members.Select("StaffID = 2")[0].Delete();
            Assert.Equal(ServiceResultStatus.Success, TATModuleLogicDAL.EditMembers(policy.ManagerSalaryID, group, members.DataSet, User).Status);
            // Deleting staff 2 leaves staff 3 as the only member.
            Assert.Equal("王五", Single(TATModuleLogic.GetMembers(group).Data.Tables[0])["StaffName"]);
        }

        [Fact]
        public void AddWithCopyIdGivesTheManagersNewIdsAndKeepsTheirMembers()
        {
            ManagerSalaryEntity source = Add("源班组", Month, Managers(0, 1, 4));
            AddMembers(source.ManagerSalaryID, ManagersID(source.ManagerSalaryID, 1), 2, 3);

            // Managers is null for the copy; its manager rows come from the source policy.
            ManagerSalaryEntity copy = Add("复制班组", Month, null, source.ManagerSalaryID);

            Assert.Equal(2, TATModuleLogic.GetManagersById(copy.ManagerSalaryID).Data.Tables[0].Rows.Count);
            int copied = ManagersID(copy.ManagerSalaryID, 1);
            // The copied manager row gets a new ManagersID, yet the members are carried over under
            // it.
            Assert.NotEqual(ManagersID(source.ManagerSalaryID, 1), copied);
            Assert.Equal(2, TATModuleLogic.GetMembers(copied).Data.Tables[0].Rows.Count);
        }

        [Fact]
        public void EditWithAStaleOPTimeStampIsAConcurrencyErrorAndKeepsTheManagers()
        {
            ManagerSalaryEntity policy = Add("并发班组", Month, Managers(0, 1));
            DateTime stale = policy.OPTimeStamp;
            // Managers(0) holds none of this policy's rows, so this save leaves staff 1 as the
            // only manager while moving OPTimeStamp past stale.
            Assert.Equal(ServiceResultStatus.Success, TATModuleLogicDAL.EditManagerSalary(policy, Managers(0), User).Status);

            policy.OPTimeStamp = stale;
            ServiceResultEntity result = TATModuleLogicDAL.EditManagerSalary(policy, Managers(policy.ManagerSalaryID, 4), User);

            Assert.Equal(ServiceResultStatus.ConcurrencyError, result.Status);
            // The refused edit added neither staff 4 nor anything else; staff 1 is still the
            // single manager.
            Assert.Equal(1, Single(TATModuleLogic.GetManagersById(policy.ManagerSalaryID).Data.Tables[0]).Field<int>("StaffID"));
        }

        [Fact]
        public void AuditRefusesAStartBeforeSettlementAndASecondPolicyOfTheSameMonth()
        {
            AssertAuditRefusals((name, month) => Add(name, month, Managers(0)), TATModuleLogicDAL.AuditManagerSalary);
        }

        [Fact]
        public void AMemberIsRefusedAsAManagerAndNothingOfTheSaveStays()
        {
            // The count of open transactions is taken first and compared at the end to show the
            // refusals left none behind.
            long open = OpenTransactions();
            ManagerSalaryEntity policy = Add("成员不可为组长", Month, Managers(0, 1));
            AddMembers(policy.ManagerSalaryID, ManagersID(policy.ManagerSalaryID, 1), 2);

            // Staff 2 is already a member of staff 1's group, so making staff 2 a manager is
            // refused with a Warning.
            ServiceResultEntity alone = TATModuleLogicDAL.EditManagers(policy.ManagerSalaryID, Managers(policy.ManagerSalaryID, 2), User, null);
            Assert.Equal(ServiceResultStatus.Warning, alone.Status);
            Assert.Equal("李四已经是其他组内成员，不可设置为管理者.", alone.Message);

            // A caller's own transaction is refused too, and left open for the caller to end.
            IDBTransaction shared = ClsDbFactory.CreateDBTransaction(DataBaseType.Oracle, DataManager.ConnectionString);
            // The transaction is connected before it is handed in; after the refusal it is still
            // open, and the test rolls it back and disconnects.
            shared.Connect();
            Assert.Equal(ServiceResultStatus.Warning, TATModuleLogicDAL.EditManagers(policy.ManagerSalaryID, Managers(policy.ManagerSalaryID, 2), User, shared).Status);
            Assert.Equal(ConnectionState.Open, shared.ConnState);
            shared.Rollback();
            shared.Disconnect();

            policy.ManagerSalaryName = "改名不留";
            // Staff 3 alone would be accepted, but staff 2 refuses the whole save, so neither the
            // rename nor staff 3 is kept.
            ServiceResultEntity edited = TATModuleLogicDAL.EditManagerSalary(policy, Managers(policy.ManagerSalaryID, 3, 2), User);
            Assert.Equal(ServiceResultStatus.Warning, edited.Status);
            Assert.Equal("李四已经是其他组内成员，不可设置为管理者.", edited.Message);
            Assert.Equal("成员不可为组长", Read("成员不可为组长").ManagerSalaryName);
            Assert.Equal(1, TATModuleLogic.GetManagersById(policy.ManagerSalaryID).Data.Tables[0].Rows.Count);

            // The members of a new policy are looked up under its new id, so the refusal is set up
            // by giving that id (the next one of the sequence) a member first.
            int next = policy.ManagerSalaryID + 1;
            AddMembers(next, 1000, 4);
            // The refused add leaves no policy of that name.
            ServiceResultEntity added = TATModuleLogicDAL.AddManagerSalary(
                new ManagerSalaryEntity { ManagerSalaryName = "新组", BeginAccountMonth = Month, AuditStatus = 0 }, Managers(0, 4), User);
            Assert.Equal(ServiceResultStatus.Warning, added.Status);
            Assert.Equal("赵六已经是其他组内成员，不可设置为管理者.", added.Message);
            Assert.Equal(ServiceResultStatus.NoData, TATModuleLogic.GetManagerSalary(new ManagerSalaryEntity { ManagerSalaryName = "新组" }, User).Status);
            Assert.Equal(open, OpenTransactions());
        }

        [Fact]
        public void AManagerIsRefusedAsAMember()
        {
            ManagerSalaryEntity policy = Add("组长不可为成员", Month, Managers(0, 1, 4));

            // Staff 4 is a manager, so the whole member save is refused and staff 2 is not stored
            // either.
            ServiceResultEntity result = AddMembers(policy.ManagerSalaryID, ManagersID(policy.ManagerSalaryID, 1), 2, 4);

            Assert.Equal(ServiceResultStatus.Warning, result.Status);
            Assert.Equal("赵六已经是管理者，不可加入其他组内.", result.Message);
            Assert.Equal(0, TATModuleLogic.GetMembers(ManagersID(policy.ManagerSalaryID, 1)).Data.Tables[0].Rows.Count);
        }

        [Fact]
        public void StopRemovesTheManagersAndMembers()
        {
            ManagerSalaryEntity policy = Add("停用班组", Month, Managers(0, 1));
            AddMembers(policy.ManagerSalaryID, ManagersID(policy.ManagerSalaryID, 1), 2);

            Assert.Equal(ServiceResultStatus.Success, TATModuleLogicDAL.StopManagerSalary(policy, User).Status);

            // The counts cover the whole tables, so they are zero only if no manager or member row
            // of any policy remains.
            Assert.Equal(0L, Scalar("select count(*) from TP_TAT_Managers"));
            Assert.Equal(0L, Scalar("select count(*) from TP_TAT_Members"));
        }
    }
}
