/*
 * Builds and approves one policy of each kind through the other test classes' helpers, plus one
 * defect-fine policy left unapproved. It then checks GetAllUseStrategy, which returns an
 * eight-table DataSet for a date and an account. Table 0 holds basic salary, tables 2 and 3 wage
 * prices per job and per goods, tables 4 to 6 the defect-fine, administration and progress
 * policies, and table 7 the manager members, as the asserted columns show. A date before the
 * policies start and another account each give eight empty tables.
 */
using System;
using System.Data;
using System.Linq;
using Brisalin.LANLEVO.PRD.Basics.BaseResources.Constant;
using Brisalin.LANLEVO.PRD.Service.DataModels;
using Brisalin.LANLEVO.PRD.WCF.DataModels;
using Xunit;

namespace Brisalin.LANLEVO.PRD.Service.TATModuleLogic.Tests
{
    public class StrategyTests : DatabaseTest
    {
        [Fact]
        public void GivesThePoliciesInForceForTheAccountWithTheirDetailRows()
        {
            BasicSalaryEntity basic = BasicSalaryTests.Add("基本", Month);
            BasicSalaryTests.AddDetails(basic.BasicSalaryID, 3000m);
            basic.AuditStatus = 1;
            Assert.Equal(ServiceResultStatus.Success, TATModuleLogicDAL.AuditBasicSalary(basic, User).Status);
            AttendanceEntity attendance = AttendanceTests.Add("出勤", Month, AttendanceTests.NewJobs(1));
            AttendanceTests.SetRules(AttendanceTests.Settings(attendance.AttendanceID, 1));
            attendance.AuditStatus = 1;
            Assert.Equal(ServiceResultStatus.Success, TATModuleLogicDAL.AuditAttendance(attendance, User).Status);
            WagesEntity wages = WagesTests.Add("工价", Month, WagesTests.NewJobPrices((1, 3, 2m, 15.5m)));
            WagesTests.AddGoodsWages(wages.WagesID, 1, 1.2m, 1.5m);
            wages.AuditStatus = 1;
            Assert.Equal(ServiceResultStatus.Success, TATModuleLogicDAL.AuditWages(wages, User).Status);
            DefectFineEntity fine = DefectFineTests.Add("扣罚", Month);
            DefectFineTests.AddDetails(fine.DefectFineID, 5m);
            fine.AuditStatus = 1;
            Assert.Equal(ServiceResultStatus.Success, TATModuleLogicDAL.AuditDefectFine(fine, User).Status);
            AdministrationEntity administration = AdministrationTests.Add("行政", Month);
            AdministrationTests.AddDetails(administration.AdministrationID, 1);
            administration.AuditStatus = 1;
            Assert.Equal(ServiceResultStatus.Success, TATModuleLogicDAL.AuditAdministration(administration, User).Status);
            ProgressEntity progress = ProgressTests.Add("进度", Month);
            ProgressTests.AddDetails(progress.ProgressID, 1);
            progress.AuditStatus = 1;
            Assert.Equal(ServiceResultStatus.Success, TATModuleLogicDAL.AuditProgress(progress, User).Status);
            ManagerSalaryEntity managers = ManagerSalaryTests.Add("班组", Month, ManagerSalaryTests.Managers(0, 1));
            ManagerSalaryTests.AddMembers(managers.ManagerSalaryID, ManagerSalaryTests.ManagersID(managers.ManagerSalaryID, 1), 2, 3);
            managers.AuditStatus = 1;
            Assert.Equal(ServiceResultStatus.Success, TATModuleLogicDAL.AuditManagerSalary(managers, User).Status);
            // This policy has details but no audit, and table 4 holds only the approved fine, so
            // unapproved policies are left out.
            DefectFineTests.AddDetails(DefectFineTests.Add("未审批", Month).DefectFineID, 9m);

            // A time of day within the month still finds the policies in force.
            DataSet inForce = TATModuleLogic.GetAllUseStrategy(new DateTime(2027, 1, 20, 9, 30, 0), User);

            // Row counts per table; table 3 has two rows from the two goods prices.
            Assert.Equal(new[] { 1, 2, 1, 2, 1, 1, 1, 2 }, inForce.Tables.Cast<DataTable>().Select(table => table.Rows.Count));
            Assert.Equal(3000m, inForce.Tables[0].Rows[0]["BasicSalary"]);
            Assert.Equal(new[] { 50m, 200m }, inForce.Tables[1].Rows.Cast<DataRow>().Select(row => (decimal)row["PunishAmount"]));
            Assert.Equal(15.5m, inForce.Tables[2].Rows[0]["CarPricing"]);
            Assert.Equal(1.5m, inForce.Tables[3].Rows[1]["Wages"]);
            Assert.Equal(fine.DefectFineID, inForce.Tables[4].Rows[0]["DefectFineID"]);
            Assert.Equal(administration.AdministrationID, inForce.Tables[5].Rows[0]["AdministrationID"]);
            Assert.Equal(progress.ProgressID, inForce.Tables[6].Rows[0]["ProgressID"]);
            // The Member column lists staff 2 and 3, the members added to staff 1's group.
            Assert.Equal(new[] { 2, 3 }, inForce.Tables[7].Rows.Cast<DataRow>().Select(row => (int)row["Member"]));

            DataSet before = TATModuleLogic.GetAllUseStrategy(new DateTime(2026, 12, 31), User);
            DataSet otherAccount = TATModuleLogic.GetAllUseStrategy(new DateTime(2027, 1, 20), new SUserInfo { AccountID = 2, UserID = 7 });
            Assert.All(before.Tables.Cast<DataTable>().Concat(otherAccount.Tables.Cast<DataTable>()), table => Assert.Empty(table.Rows));
            // Both queries still return all eight tables, 16 in total, just without rows.
            Assert.Equal(16, before.Tables.Count + otherAccount.Tables.Count);
        }
    }
}
