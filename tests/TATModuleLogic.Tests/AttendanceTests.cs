using System;
using System.Data;
using Brisalin.LANLEVO.PRD.Basics.BaseResources.Constant;
using Brisalin.LANLEVO.PRD.Service.DataModels;
using Brisalin.LANLEVO.PRD.WCF.DataModels;
using Xunit;

namespace Brisalin.LANLEVO.PRD.Service.TATModuleLogic.Tests
{
    public class AttendanceTests : DatabaseTest
    {
        /// <summary>An empty job table, as GetAttendanceEntityById gives it for a new policy.</summary>
        internal static DataSet NewJobs(params int[] jobs)
        {
            // The whole DataSet is returned because AddAttendance and UpdateAttendance take a
            // DataSet, not a table.
            DataSet jobRows = TATModuleLogic.GetAttendanceEntityById(0, User).Data;
            foreach (int job in jobs)
            {
                AddRow(jobRows.Tables[0], ("JobsId", job));
            }
            return jobRows;
        }

        /// <summary>Adds a policy and reads it back from the list, with its id and OPTimeStamp.</summary>
        internal static AttendanceEntity Add(string name, DateTime month, DataSet jobs, int copyId = 0)
        {
            AttendanceEntity policy = new AttendanceEntity
            {
                AttendanceName = name, BeginAccountMonth = month, Remarks = "r", AuditStatus = 0, CopyId = copyId
            };
            Assert.Equal(ServiceResultStatus.Success, TATModuleLogicDAL.AddAttendance(policy, jobs, User).Status);
            return Read(name);
        }

        private static AttendanceEntity Read(string name)
        {
            DataRow row = Single(TATModuleLogic.GetAttendance(new AttendanceEntity { AttendanceName = name }, User).Data.Tables[0]);
            return new AttendanceEntity
            {
                AttendanceID = Convert.ToInt32(row["AttendanceID"]), AttendanceName = (string)row["AttendanceName"],
                BeginAccountMonth = (DateTime)row["BeginAccountMonth"], Remarks = row["Remarks"] as string,
                AuditStatus = Convert.ToInt32(row["AuditStatus"]), OPTimeStamp = (DateTime)row["OPTimeStamp"]
            };
        }

        private static DataTable Jobs(int id)
        {
            ServiceResultEntity result = TATModuleLogic.GetAttendanceEntityById(id, User);
            Assert.Equal(ServiceResultStatus.Success, result.Status);
            // After a stop this still succeeds, with no rows.
            return result.Data.Tables[0];
        }

        /// <summary>The rest and punish settings of one job, read with GetAttendanceDetail.</summary>
        internal static AttendanceDetailEntity Settings(int id, int job)
        {
            ServiceResultEntity result = TATModuleLogic.GetAttendanceDetail(new AttendanceDetailEntity { AttendanceID = id, JobsID = job }, User);
            DataRow row = Single(result.Data.Tables[0]);
            // "as int?" gives null, and so 0, for DBNull and for any value not boxed as int, so a
            // column of another numeric type also reads as 0. Only the fields the tests check are
            // read; Tuesday to Saturday stay 0.
            return new AttendanceDetailEntity
            {
                AttendanceID = id, JobsID = job, RestmMode = row["RestmMode"] as int? ?? 0, Monday = row["Monday"] as int? ?? 0,
                Sunday = row["Sunday"] as int? ?? 0, RestDays = row["RestDays"] as decimal? ?? 0m,
                PunishMode = row["PunishMode"] as int? ?? 0, OPTimeStamp = (DateTime)row["OPTimeStamp"]
            };
        }

        private static DataTable Bands(int id, int job)
        {
            ServiceResultEntity result = TATModuleLogic.GetAttFinesRulesById(id, job, User);
            Assert.Equal(ServiceResultStatus.Success, result.Status);
            return result.Data.Tables[0];
        }

        private static void AddBand(DataTable bands, decimal begin, decimal end, decimal amount)
        {
            // Each band sets a punish amount for a range of absent days.
            AddRow(bands, ("BeginAbsentDays", begin), ("EndAbsentDays", end), ("PunishAmount", amount));
        }

        /// <summary>Sets a job's rules: rest on Sundays, 1.5 rest days, and two absence-fine bands.</summary>
        internal static ServiceResultEntity SetRules(AttendanceDetailEntity settings)
        {
            settings.RestmMode = 1;
            settings.Sunday = 1;
            settings.RestDays = 1.5m;
            settings.PunishMode = 2;
            // New bands are appended to those already stored for the job, so a repeated call sends
            // two more.
            DataTable bands = Bands(settings.AttendanceID, settings.JobsID);
            AddBand(bands, 0m, 2m, 50m);
            AddBand(bands, 2m, 5m, 200m);
            // settings keeps the OPTimeStamp it was read with, so a second call with the same
            // object is stale and refused.
            return TATModuleLogicDAL.EditAttendanceDetail(settings, bands.DataSet, User);
        }

        [Fact]
        public void PolicyIsAddedWithItsJobsListedUpdatedApprovedAndStopped()
        {
            AttendanceEntity policy = Add("出勤考核", Month, NewJobs(1, 2));
            Assert.Equal(2, Jobs(policy.AttendanceID).Rows.Count);

            DataSet jobs = Jobs(policy.AttendanceID).DataSet;
            jobs.Tables[0].Select("JobsID = 2")[0].Delete();
            // A DataRow belongs to one table, so the new row's values are copied in rather than
            // the row itself.
            jobs.Tables[0].Rows.Add(NewJobs(3).Tables[0].Rows[0].ItemArray);
            policy.AttendanceName = "出勤考核二";
            Assert.Equal(ServiceResultStatus.Success, TATModuleLogicDAL.UpdateAttendance(policy, jobs, User).Status);
            // Select with sort "JobsID" orders rows ascending, giving 1 then 3.
            Assert.Equal(new[] { 1, 3 }, Array.ConvertAll(Jobs(policy.AttendanceID).Select("", "JobsID"), row => Convert.ToInt32(row["JobsID"])));

            AttendanceEntity read = Read("出勤考核二");
            read.AuditStatus = 1;
            Assert.Equal(ServiceResultStatus.Success, TATModuleLogicDAL.AuditAttendance(read, User).Status);
            Assert.Equal(1, Convert.ToInt32(Single(TATModuleLogic.GetAttendance(new AttendanceEntity { AuditStatus = 1 }, User).Data.Tables[0])["AuditStatus"]));

            // Bands exist before the stop, so the count below shows that the stop removes them.
            SetRules(Settings(policy.AttendanceID, 1));
            Assert.Equal(ServiceResultStatus.Success, TATModuleLogicDAL.StopAttendance(Read("出勤考核二"), User).Status);
            Assert.Equal(0, Convert.ToInt32(Single(TATModuleLogic.GetAttendance(new AttendanceEntity(), User).Data.Tables[0])["ValueFlag"]));
            Assert.Equal(0, Jobs(policy.AttendanceID).Rows.Count);
            Assert.Equal(0L, Scalar("select count(*) from TP_TAT_AttFinesRules"));
        }

        [Fact]
        public void JobRulesAreReadAndEditedWithTheirFineBands()
        {
            AttendanceEntity policy = Add("出勤规则", Month, NewJobs(1));

            ServiceResultEntity saved = SetRules(Settings(policy.AttendanceID, 1));
            Assert.Equal(ServiceResultStatus.Success, saved.Status);
            Assert.Equal("出勤考核明细修改成功。", saved.Message);
            AttendanceDetailEntity settings = Settings(policy.AttendanceID, 1);
            Assert.Equal(1.5m, settings.RestDays);
            Assert.Equal(1, settings.Sunday);
            DataTable bands = Bands(policy.AttendanceID, 1);
            Assert.Equal(2, bands.Rows.Count);

            // Band 0-2 changes to 60, band 2-5 is deleted and 5-30 at 500 is added; sorted by
            // begin days this reads 60 then 500.
            bands.Select("BeginAbsentDays = 0")[0]["PunishAmount"] = 60m;
            bands.Select("BeginAbsentDays = 2")[0].Delete();
            AddBand(bands, 5m, 30m, 500m);
            Assert.Equal(ServiceResultStatus.Success, TATModuleLogicDAL.EditAttendanceDetail(settings, bands.DataSet, User).Status);
            bands = Bands(policy.AttendanceID, 1);
            Assert.Equal(new[] { 60m, 500m }, Array.ConvertAll(bands.Select("", "BeginAbsentDays"), row => Convert.ToDecimal(row["PunishAmount"])));

            // No AttendanceID and no band set are given; the id the row got is read back by its
            // job.
            AttendanceDetailEntity single = new AttendanceDetailEntity { JobsID = 2, RestmMode = 2, Saturday = 1, RestDays = 4m, PunishMode = 1 };
            Assert.Equal(ServiceResultStatus.Success, TATModuleLogicDAL.AddAttendanceDetail(single, null, User).Status);
            int added = Convert.ToInt32(Scalar("select AttendanceID from TP_TAT_AttendanceDetail where JobsID = 2"));
            Assert.Equal(4m, Settings(added, 2).RestDays);
        }

        [Fact]
        public void UpdateWithAModifiedJobRowSavesIt()
        {
            AttendanceEntity policy = Add("修改工种", Month, NewJobs(1));
            DataSet jobs = Jobs(policy.AttendanceID).DataSet;
            // Changing any field marks the row Modified, which is what the update must save.
            jobs.Tables[0].Rows[0]["isHave"] = 0;

            // Same account but another user, so the saved UpdateUserID shows who changed the row.
            SUserInfo other = new SUserInfo { AccountID = User.AccountID, UserID = 8 };
            ServiceResultEntity result = TATModuleLogicDAL.UpdateAttendance(policy, jobs, other);

            Assert.Equal(ServiceResultStatus.Success, result.Status);
            Assert.Equal(8, Convert.ToInt32(Single(Jobs(policy.AttendanceID))["UpdateUserID"]));
        }

        [Fact]
        public void AddWithCopyIdCopiesTheJobRowsAndTheirFineBands()
        {
            AttendanceEntity source = Add("源出勤", Month, NewJobs(1, 2));
            SetRules(Settings(source.AttendanceID, 1));

            // With a copy id and no job table, the jobs, their settings and their bands come from
            // the source.
            AttendanceEntity copy = Add("复制出勤", Month, null, source.AttendanceID);

            Assert.Equal(2, Jobs(copy.AttendanceID).Rows.Count);
            Assert.Equal(1.5m, Settings(copy.AttendanceID, 1).RestDays);
            Assert.Equal(2, Bands(copy.AttendanceID, 1).Rows.Count);
            // The source keeps its bands: copying does not move them.
            Assert.Equal(2, Bands(source.AttendanceID, 1).Rows.Count);
        }

        [Fact]
        public void StaleOPTimeStampsAreConcurrencyErrorsThatKeepTheJobsAndBands()
        {
            AttendanceEntity policy = Add("并发出勤", Month, NewJobs(1));
            DateTime stale = policy.OPTimeStamp;
            // An empty job table leaves job 1 in place but gives the policy a new stamp.
            Assert.Equal(ServiceResultStatus.Success, TATModuleLogicDAL.UpdateAttendance(policy, NewJobs(), User).Status);
            policy.OPTimeStamp = stale;
            Assert.Equal(ServiceResultStatus.ConcurrencyError, TATModuleLogicDAL.UpdateAttendance(policy, NewJobs(2), User).Status);
            // The refused update saved nothing: job 2 was not added.
            Assert.Equal(1, Convert.ToInt32(Single(Jobs(policy.AttendanceID))["JobsID"]));

            AttendanceDetailEntity settings = Settings(policy.AttendanceID, 1);
            Assert.Equal(ServiceResultStatus.Success, SetRules(settings).Status);
            ServiceResultEntity result = SetRules(settings);
            Assert.Equal(ServiceResultStatus.ConcurrencyError, result.Status);
            // Still 2, not 4: the refused call added no bands.
            Assert.Equal(2, Bands(policy.AttendanceID, 1).Rows.Count);
        }

        [Fact]
        public void AuditRefusesAStartBeforeSettlementAndASecondPolicyOfTheSameMonth()
        {
            AssertAuditRefusals((name, month) => Add(name, month, NewJobs()), TATModuleLogicDAL.AuditAttendance);
        }

        [Fact]
        public void ADeletedJobRowAlsoDeletesItsFineBands()
        {
            AttendanceEntity policy = Add("删除工种", Month, NewJobs(1, 2));
            SetRules(Settings(policy.AttendanceID, 1));
            SetRules(Settings(policy.AttendanceID, 2));
            DataSet jobs = Jobs(policy.AttendanceID).DataSet;
            jobs.Tables[0].Select("JobsID = 1")[0].Delete();

            Assert.Equal(ServiceResultStatus.Success, TATModuleLogicDAL.UpdateAttendance(Read("删除工种"), jobs, User).Status);

            // Deleting the job row removes its bands; the other job's bands stay.
            Assert.Equal(0L, Scalar("select count(*) from TP_TAT_AttFinesRules where JobsID = 1"));
            Assert.Equal(2L, Scalar("select count(*) from TP_TAT_AttFinesRules where JobsID = 2"));
        }
    }
}
