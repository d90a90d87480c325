-- Schema of the TAT payroll policies, in the dialect of the Oracle stand-in (stubs/): PostgreSQL.
-- Names are unquoted, so they match in any case. No foreign keys: the code deletes parents before
-- their children. An Oracle DATE is timestamp(0). ValueFlag 1 is active, 0 stopped. OPTimeStamp is
-- set on insert and changed by the trigger tat_stamp on every update.

create function tat_stamp() returns trigger language plpgsql as $$
begin
    new.UpdateTime := localtimestamp(0);
    new.OPTimeStamp := clock_timestamp();
    return new;
end $$;

-- Oracle's decode with five search/result pairs and a default; NULL matches NULL.
create function decode(expr anycompatible, s1 anycompatible, r1 anycompatible, s2 anycompatible, r2 anycompatible,
    s3 anycompatible, r3 anycompatible, s4 anycompatible, r4 anycompatible, s5 anycompatible, r5 anycompatible,
    other anycompatible) returns anycompatible language sql immutable as $$
    select case when expr is not distinct from s1 then r1 when expr is not distinct from s2 then r2
                when expr is not distinct from s3 then r3 when expr is not distinct from s4 then r4
                when expr is not distinct from s5 then r5 else other end $$;

-- Filters of the list procedures: a NULL filter filters nothing.
create function tat_is(val anycompatible, filter anycompatible) returns boolean language sql immutable as $$
    select filter is null or val = filter $$;
create function tat_like(val text, filter text) returns boolean language sql immutable as $$
    select filter is null or val like '%' || filter || '%' $$;
create function tat_within(val timestamp, low timestamp, high timestamp) returns boolean language sql immutable as $$
    select (low is null or val >= low) and (high is null or val <= high) $$;

-- Reference tables
create table TP_MST_JOBS (JobsID integer primary key, JobsCode text, JobsName text);
create table TP_MST_GOODS (GoodsID integer primary key, GoodsCode text, GoodsName text);
create table TP_MST_Organization (OrganizationID integer primary key, OrganizationName text);
create table TP_MST_Post (PostID integer primary key, PostName text);
create table TP_HR_STAFF (StaffID integer primary key, StaffCode text, StaffName text, OrganizationID integer, Post integer);
-- SystemDateType 1: the accounting date (GetAccountDate); 5: the system settlement month.
create table TP_MST_SystemDate (SystemDateType integer primary key, DateValue timestamp(0));

insert into TP_MST_JOBS values (1, 'J01', '成型工'), (2, 'J02', '烧成工'), (3, 'J03', '包装工');
insert into TP_MST_GOODS values (1, 'G01', '坐便器'), (2, 'G02', '洗面盆'), (3, 'G03', '水箱');
insert into TP_MST_Organization values (1, '成型车间'), (2, '烧成车间');
insert into TP_MST_Post values (1, '班组长'), (2, '操作工');
insert into TP_HR_STAFF values (1, 'S001', '张三', 1, 1), (2, 'S002', '李四', 1, 2), (3, 'S003', '王五', 1, 2),
    (4, 'S004', '赵六', 2, 1), (5, 'S005', '钱七', 2, 2);
insert into TP_MST_SystemDate values (1, '2026-12-01'), (5, '2026-11-01');

-- Policy (header) tables
create table TP_TAT_DefectFine (
    DefectFineID integer primary key, DefectFineName text, SalaryType integer, DefectFine integer,
    FineType integer, Coefficient numeric,
    BeginAccountMonth timestamp(0), EndAccountMonth timestamp(0), Remarks text,
    AuditStatus integer, Auditor integer, AuditlDate timestamp(0), AccountID integer not null,
    ValueFlag integer not null default 1, CreateTime timestamp(0) not null default localtimestamp(0),
    CreateUserID integer, UpdateTime timestamp(0) not null default localtimestamp(0), UpdateUserID integer,
    OPTimeStamp timestamp(6) not null default clock_timestamp());
create table TP_TAT_BasicSalary (
    BasicSalaryID integer primary key, BasicSalaryName text, SalaryType integer,
    BeginAccountMonth timestamp(0), EndAccountMonth timestamp(0), Remarks text,
    AuditStatus integer, Auditor integer, AuditlDate timestamp(0), AccountID integer not null,
    ValueFlag integer not null default 1, CreateTime timestamp(0) not null default localtimestamp(0),
    CreateUserID integer, UpdateTime timestamp(0) not null default localtimestamp(0), UpdateUserID integer,
    OPTimeStamp timestamp(6) not null default clock_timestamp());
create table TP_TAT_Attendance (
    AttendanceID integer primary key, AttendanceName text,
    BeginAccountMonth timestamp(0), EndAccountMonth timestamp(0), Remarks text,
    AuditStatus integer, Auditor integer, AuditlDate timestamp(0), AccountID integer not null,
    ValueFlag integer not null default 1, CreateTime timestamp(0) not null default localtimestamp(0),
    CreateUserID integer, UpdateTime timestamp(0) not null default localtimestamp(0), UpdateUserID integer,
    OPTimeStamp timestamp(6) not null default clock_timestamp());
create table TP_TAT_Wages (
    WagesID integer primary key, WagesName text, SalaryType integer,
    BeginAccountMonth timestamp(0), EndAccountMonth timestamp(0), Remarks text,
    AuditStatus integer, Auditor integer, AuditlDate timestamp(0), AccountID integer not null,
    ValueFlag integer not null default 1, CreateTime timestamp(0) not null default localtimestamp(0),
    CreateUserID integer, UpdateTime timestamp(0) not null default localtimestamp(0), UpdateUserID integer,
    OPTimeStamp timestamp(6) not null default clock_timestamp());
create table TP_TAT_Quality (
    QualityID integer primary key, QualityName text, SalaryType integer,
    BeginAccountMonth timestamp(0), EndAccountMonth timestamp(0), Remarks text,
    AuditStatus integer, Auditor integer, AuditlDate timestamp(0), AccountID integer not null,
    ValueFlag integer not null default 1, CreateTime timestamp(0) not null default localtimestamp(0),
    CreateUserID integer, UpdateTime timestamp(0) not null default localtimestamp(0), UpdateUserID integer,
    OPTimeStamp timestamp(6) not null default clock_timestamp());
create table TP_TAT_Progress (
    ProgressID integer primary key, ProgressName text, SalaryType integer,
    BeginAccountMonth timestamp(0), EndAccountMonth timestamp(0), Remarks text,
    AuditStatus integer, Auditor integer, AuditlDate timestamp(0), AccountID integer not null,
    ValueFlag integer not null default 1, CreateTime timestamp(0) not null default localtimestamp(0),
    CreateUserID integer, UpdateTime timestamp(0) not null default localtimestamp(0), UpdateUserID integer,
    OPTimeStamp timestamp(6) not null default clock_timestamp());
create table TP_TAT_Administration (
    AdministrationID integer primary key, AdministrationName text, SalaryType integer, AdministrationType integer,
    BeginAccountMonth timestamp(0), EndAccountMonth timestamp(0), Remarks text,
    AuditStatus integer, Auditor integer, AuditlDate timestamp(0), AccountID integer not null,
    ValueFlag integer not null default 1, CreateTime timestamp(0) not null default localtimestamp(0),
    CreateUserID integer, UpdateTime timestamp(0) not null default localtimestamp(0), UpdateUserID integer,
    OPTimeStamp timestamp(6) not null default clock_timestamp());
create table TP_TAT_ManagerSalary (
    ManagerSalaryID integer primary key, ManagerSalaryName text,
    BeginAccountMonth timestamp(0), EndAccountMonth timestamp(0), Remarks text,
    AuditStatus integer, Auditor integer, AuditlDate timestamp(0), AccountID integer not null,
    ValueFlag integer not null default 1, CreateTime timestamp(0) not null default localtimestamp(0),
    CreateUserID integer, UpdateTime timestamp(0) not null default localtimestamp(0), UpdateUserID integer,
    OPTimeStamp timestamp(6) not null default clock_timestamp());

-- Detail tables
create table TP_TAT_DefectFineDetail (
    DefectFineID integer not null, JobsID integer, GoodsID integer, FineAmount numeric,
    AccountID integer, CreateUserID integer, UpdateUserID integer, ValueFlag integer not null default 1);
create table TP_TAT_BasicSalaryDetail (
    BasicSalaryID integer not null, JobsID integer, BasicSalary numeric, Subsidy numeric, MinimumSalary numeric,
    AccountID integer, ValueFlag integer not null default 1, CreateTime timestamp(0) not null default localtimestamp(0),
    CreateUserID integer, UpdateTime timestamp(0) not null default localtimestamp(0), UpdateUserID integer,
    OPTimeStamp timestamp(6) not null default clock_timestamp());
create table TP_TAT_AttendanceDetail (
    AttendanceID integer not null, JobsID integer, RestmMode integer,
    Monday integer, Tuesday integer, Wednesday integer, Thursday integer, Friday integer, Saturday integer,
    Sunday integer, RestDays numeric, PunishMode integer,
    AccountID integer, ValueFlag integer not null default 1, CreateTime timestamp(0) not null default localtimestamp(0),
    CreateUserID integer, UpdateTime timestamp(0) not null default localtimestamp(0), UpdateUserID integer,
    OPTimeStamp timestamp(6) not null default clock_timestamp());
create table TP_TAT_AttFinesRules (
    FinesRulesID integer generated by default as identity primary key, AttendanceID integer not null, JobsID integer,
    BeginAbsentDays numeric, EndAbsentDays numeric, PunishAmount numeric,
    AccountID integer, CreateUserID integer, UpdateUserID integer);
create table TP_TAT_WagesDetail (
    WagesID integer not null, JobsID integer, PriceType integer,
    Weight numeric, WeightPricing numeric, KilnCarNum numeric, CarPricing numeric,
    AccountID integer, CreateUserID integer, UpdateUserID integer, ValueFlag integer not null default 1);
create table TP_TAT_WagesGoodsDetail (
    WagesID integer not null, JobsID integer, GoodsID integer, PieceNum numeric, Wages numeric, PublicWages numeric,
    AccountID integer, CreateUserID integer, UpdateUserID integer, ValueFlag integer not null default 1);
create table TP_TAT_QualityDetail (
    QualityID integer not null, JobsID integer, BaseAmount numeric, IsEnd integer,
    AccountID integer, CreateUserID integer, UpdateUserID integer);
create table TP_TAT_QualityGoodsDetail (
    QualityID integer not null, JobsID integer, GoodsID integer,
    ComplianceRate numeric, IncrementSeed numeric, IncrementAmount numeric,
    AccountID integer, CreateUserID integer, UpdateUserID integer);
create table TP_TAT_ProgressDetail (
    ProgressID integer not null, JobsID integer, BaseAmount numeric, IsEnd integer,
    AccountID integer, CreateUserID integer, UpdateUserID integer);
create table TP_TAT_AdminDetail (
    AdministrationID integer not null, JobsID integer, BaseAmount numeric, IsEnd integer,
    AccountID integer, CreateUserID integer, UpdateUserID integer);
create table TP_TAT_Managers (
    ManagersID integer primary key, ManagerSalaryID integer not null, Manager integer,
    SalaryType integer, SalaryPercent numeric,
    AccountID integer, CreateUserID integer, UpdateUserID integer, ValueFlag integer not null default 1);
create table TP_TAT_Members (
    ManagersID integer not null, ManagerSalaryID integer, Member integer,
    AccountID integer, CreateUserID integer, UpdateUserID integer, ValueFlag integer not null default 1);

do $$
declare t text;
begin
    foreach t in array array['TP_TAT_DefectFine', 'TP_TAT_BasicSalary', 'TP_TAT_Attendance', 'TP_TAT_Wages',
        'TP_TAT_Quality', 'TP_TAT_Progress', 'TP_TAT_Administration', 'TP_TAT_ManagerSalary',
        'TP_TAT_BasicSalaryDetail', 'TP_TAT_AttendanceDetail'] loop
        execute format('create trigger tat_stamp before update on %s for each row execute function tat_stamp()', t);
    end loop;
end $$;

create sequence SEQ_TAT_DefectFine_ID as integer;
create sequence SEQ_TAT_BasicSalary_ID as integer;
create sequence SEQ_TAT_ATTENDANCE_ID as integer;
create sequence SEQ_TAT_Wages_WagesID as integer;
create sequence SEQ_TAT_QUALITY_QUALITYID as integer;
create sequence seq_tat_progress_progressid as integer;
create sequence seq_tat_administration_id as integer;
create sequence SEQ_TAT_ManagerSalary_ID as integer;
create sequence SEQ_TAT_Managers_ManagersID as integer;

-- Stored procedures: each output refcursor is a column of the function's result row, in the order of
-- the caller's output parameters. A list procedure gives the policies of the caller's account; a NULL
-- filter, or an id of 0, filters nothing; names and remarks match as like '%x%'; each pair of month
-- bounds limits BeginAccountMonth or EndAccountMonth.
create function PRO_PM_GetDefectFine(In_DefectFineID integer, In_AccountID integer, In_DefectFineName text,
    In_SalaryType integer, In_DefectFine integer, In_FineType integer,
    In_BeginAccountMonthS timestamp, In_BeginAccountMonthE timestamp,
    In_EndAccountMonthS timestamp, In_EndAccountMonthE timestamp,
    In_Remarks text, In_AuditStatus integer, Out_Result out refcursor) language plpgsql as $$
begin
    open Out_Result for
        select * from TP_TAT_DefectFine
         where AccountID = In_AccountID and tat_is(DefectFineID, nullif(In_DefectFineID, 0))
           and tat_like(DefectFineName, In_DefectFineName) and tat_is(SalaryType, In_SalaryType)
           and tat_is(DefectFine, In_DefectFine) and tat_is(FineType, In_FineType)
           and tat_within(BeginAccountMonth, In_BeginAccountMonthS, In_BeginAccountMonthE)
           and tat_within(EndAccountMonth, In_EndAccountMonthS, In_EndAccountMonthE)
           and tat_like(Remarks, In_Remarks) and tat_is(AuditStatus, In_AuditStatus)
         order by DefectFineID;
end $$;

create function PRO_PM_GetBasicSalary(In_BasicSalaryID integer, In_AccountID integer, In_BasicSalaryName text,
    In_SalaryType integer, In_BeginAccountMonthS timestamp, In_BeginAccountMonthE timestamp,
    In_EndAccountMonthS timestamp, In_EndAccountMonthE timestamp,
    In_Remarks text, In_AuditStatus integer, Out_Result out refcursor) language plpgsql as $$
begin
    open Out_Result for
        select * from TP_TAT_BasicSalary
         where AccountID = In_AccountID and tat_is(BasicSalaryID, nullif(In_BasicSalaryID, 0))
           and tat_like(BasicSalaryName, In_BasicSalaryName) and tat_is(SalaryType, In_SalaryType)
           and tat_within(BeginAccountMonth, In_BeginAccountMonthS, In_BeginAccountMonthE)
           and tat_within(EndAccountMonth, In_EndAccountMonthS, In_EndAccountMonthE)
           and tat_like(Remarks, In_Remarks) and tat_is(AuditStatus, In_AuditStatus)
         order by BasicSalaryID;
end $$;

create function PRO_PM_GetWages(In_WagesID integer, In_AccountID integer, In_WagesName text,
    In_SalaryType integer, In_BeginAccountMonthS timestamp, In_BeginAccountMonthE timestamp,
    In_EndAccountMonthS timestamp, In_EndAccountMonthE timestamp,
    In_Remarks text, In_AuditStatus integer, Out_Result out refcursor) language plpgsql as $$
begin
    open Out_Result for
        select * from TP_TAT_Wages
         where AccountID = In_AccountID and tat_is(WagesID, nullif(In_WagesID, 0))
           and tat_like(WagesName, In_WagesName) and tat_is(SalaryType, In_SalaryType)
           and tat_within(BeginAccountMonth, In_BeginAccountMonthS, In_BeginAccountMonthE)
           and tat_within(EndAccountMonth, In_EndAccountMonthS, In_EndAccountMonthE)
           and tat_like(Remarks, In_Remarks) and tat_is(AuditStatus, In_AuditStatus)
         order by WagesID;
end $$;

create function PRO_PM_GetAttendance(In_AttendanceID integer, In_AccountID integer, In_AttendanceName text,
    In_BeginAccountMonthS timestamp, In_BeginAccountMonthE timestamp,
    In_EndAccountMonthS timestamp, In_EndAccountMonthE timestamp,
    In_Remarks text, In_AuditStatus integer, Out_Result out refcursor) language plpgsql as $$
begin
    open Out_Result for
        select * from TP_TAT_Attendance
         where AccountID = In_AccountID and tat_is(AttendanceID, nullif(In_AttendanceID, 0))
           and tat_like(AttendanceName, In_AttendanceName)
           and tat_within(BeginAccountMonth, In_BeginAccountMonthS, In_BeginAccountMonthE)
           and tat_within(EndAccountMonth, In_EndAccountMonthS, In_EndAccountMonthE)
           and tat_like(Remarks, In_Remarks) and tat_is(AuditStatus, In_AuditStatus)
         order by AttendanceID;
end $$;

-- The quality, progress and administration lists take their month bounds as text, cast to timestamp.
create function PRO_TAT_GetQualityData(in_qualityId integer, in_qualityName text, in_remarks text,
    in_salaryType integer, in_auditStatus integer, in_beginAccountMonthStart text, in_beginAccountMonthEnd text,
    in_endAccountMonthStart text, in_endAccountMonthEnd text, In_AccountID integer, Out_Result out refcursor)
    language plpgsql as $$
begin
    open Out_Result for
        select * from TP_TAT_Quality
         where AccountID = In_AccountID and tat_is(QualityID, nullif(in_qualityId, 0))
           and tat_like(QualityName, in_qualityName) and tat_like(Remarks, in_remarks)
           and tat_is(SalaryType, in_salaryType) and tat_is(AuditStatus, in_auditStatus)
           and tat_within(BeginAccountMonth, in_beginAccountMonthStart::timestamp, in_beginAccountMonthEnd::timestamp)
           and tat_within(EndAccountMonth, in_endAccountMonthStart::timestamp, in_endAccountMonthEnd::timestamp)
         order by QualityID;
end $$;

create function PRO_TAT_GetQualityDetailById(in_qualityId integer, out_resultDetail out refcursor,
    out_resultGoods out refcursor) language plpgsql as $$
begin
    open out_resultDetail for
        select detail.*, jobs.JobsCode, jobs.JobsName from TP_TAT_QualityDetail detail
         inner join TP_MST_JOBS jobs on detail.JobsID = jobs.JobsID
         where detail.QualityID = in_qualityId order by detail.JobsID;
    open out_resultGoods for
        select detail.*, goods.GoodsCode, goods.GoodsName from TP_TAT_QualityGoodsDetail detail
         inner join TP_MST_GOODS goods on detail.GoodsID = goods.GoodsID
         where detail.QualityID = in_qualityId order by detail.JobsID, detail.GoodsID;
end $$;

create function PRO_TAT_GetProgressData(in_progressId integer, in_progressName text, in_remarks text,
    in_salaryType integer, in_auditStatus integer, in_beginAccountMonthStart text, in_beginAccountMonthEnd text,
    in_endAccountMonthStart text, in_endAccountMonthEnd text, In_AccountID integer, Out_Result out refcursor)
    language plpgsql as $$
begin
    open Out_Result for
        select * from TP_TAT_Progress
         where AccountID = In_AccountID and tat_is(ProgressID, nullif(in_progressId, 0))
           and tat_like(ProgressName, in_progressName) and tat_like(Remarks, in_remarks)
           and tat_is(SalaryType, in_salaryType) and tat_is(AuditStatus, in_auditStatus)
           and tat_within(BeginAccountMonth, in_beginAccountMonthStart::timestamp, in_beginAccountMonthEnd::timestamp)
           and tat_within(EndAccountMonth, in_endAccountMonthStart::timestamp, in_endAccountMonthEnd::timestamp)
         order by ProgressID;
end $$;

create function PRO_TAT_GetProgressDetailById(in_progressID integer, Out_Result out refcursor) language plpgsql as $$
begin
    open Out_Result for
        select detail.*, jobs.JobsCode, jobs.JobsName from TP_TAT_ProgressDetail detail
         inner join TP_MST_JOBS jobs on detail.JobsID = jobs.JobsID
         where detail.ProgressID = in_progressID order by detail.JobsID;
end $$;

create function PRO_TAT_GetAdministrationData(in_administrationID integer, in_administrationName text,
    in_remarks text, in_salaryType integer, in_administrationType integer, in_auditStatus integer,
    in_beginAccountMonthStart text, in_beginAccountMonthEnd text, in_endAccountMonthStart text,
    in_endAccountMonthEnd text, in_accountID integer, out_result out refcursor) language plpgsql as $$
begin
    open out_result for
        select * from TP_TAT_Administration
         where AccountID = in_accountID and tat_is(AdministrationID, nullif(in_administrationID, 0))
           and tat_like(AdministrationName, in_administrationName) and tat_like(Remarks, in_remarks)
           and tat_is(SalaryType, in_salaryType) and tat_is(AdministrationType, in_administrationType)
           and tat_is(AuditStatus, in_auditStatus)
           and tat_within(BeginAccountMonth, in_beginAccountMonthStart::timestamp, in_beginAccountMonthEnd::timestamp)
           and tat_within(EndAccountMonth, in_endAccountMonthStart::timestamp, in_endAccountMonthEnd::timestamp)
         order by AdministrationID;
end $$;

create function PRO_TAT_GetAdminDetailById(in_administrationID integer, out_resultDetail out refcursor)
    language plpgsql as $$
begin
    open out_resultDetail for
        select detail.*, jobs.JobsCode, jobs.JobsName from TP_TAT_AdminDetail detail
         inner join TP_MST_JOBS jobs on detail.JobsID = jobs.JobsID
         where detail.AdministrationID = in_administrationID order by detail.JobsID;
end $$;

create function PRO_PM_GetManagerSalary(In_ManagerSalaryID integer, In_AccountID integer, In_ManagerSalaryName text,
    In_BeginAccountMonthS timestamp, In_BeginAccountMonthE timestamp,
    In_EndAccountMonthS timestamp, In_EndAccountMonthE timestamp,
    In_Remarks text, In_AuditStatus integer, Out_Result out refcursor) language plpgsql as $$
begin
    open Out_Result for
        select * from TP_TAT_ManagerSalary
         where AccountID = In_AccountID and tat_is(ManagerSalaryID, nullif(In_ManagerSalaryID, 0))
           and tat_like(ManagerSalaryName, In_ManagerSalaryName)
           and tat_within(BeginAccountMonth, In_BeginAccountMonthS, In_BeginAccountMonthE)
           and tat_within(EndAccountMonth, In_EndAccountMonthS, In_EndAccountMonthE)
           and tat_like(Remarks, In_Remarks) and tat_is(AuditStatus, In_AuditStatus)
         order by ManagerSalaryID;
end $$;

-- A policy is in force at a time when it is approved, active, begun on or before that time and not
-- ended before it.
create function tat_in_force(audit integer, flag integer, begins timestamp, ends timestamp, at timestamp)
    returns boolean language sql immutable as $$
    select audit = 1 and flag = 1 and begins <= at and (ends is null or ends >= at) $$;

-- The policies of the caller's account in force at In_SalaryTimeS, with the detail rows a payroll run
-- computes a salary from, one row per detail:
--   Out_BasicSalary     basic salary, subsidy and minimum salary per job
--   Out_Attendance      attendance rules per job, one row per absence-fine band (none: NULL band)
--   Out_WagesS          piece-rate price type and prices per job
--   Out_WagesE          piece-rate wages per job and goods
--   Out_DefectFine      defect fine per job and goods
--   Out_Administration  administration base amount per job
--   Out_Progress        progress base amount per job
--   Out_Managers        team-leader share per manager, one row per group member (none: NULL member)
create function PRO_TAT_GetAllUseStrategy(In_SalaryTimeS timestamp, In_AccountID integer,
    Out_BasicSalary out refcursor, Out_Attendance out refcursor, Out_WagesS out refcursor, Out_WagesE out refcursor,
    Out_DefectFine out refcursor, Out_Administration out refcursor, Out_Progress out refcursor,
    Out_Managers out refcursor) language plpgsql as $$
begin
    open Out_BasicSalary for
        select h.BasicSalaryID, h.BasicSalaryName, h.SalaryType, h.BeginAccountMonth,
               d.JobsID, d.BasicSalary, d.Subsidy, d.MinimumSalary
          from TP_TAT_BasicSalary h
         inner join TP_TAT_BasicSalaryDetail d on d.BasicSalaryID = h.BasicSalaryID and d.ValueFlag = 1
         where h.AccountID = In_AccountID
           and tat_in_force(h.AuditStatus, h.ValueFlag, h.BeginAccountMonth, h.EndAccountMonth, In_SalaryTimeS)
         order by h.BasicSalaryID, d.JobsID;
    open Out_Attendance for
        select h.AttendanceID, h.AttendanceName, h.BeginAccountMonth, d.JobsID, d.RestmMode,
               d.Monday, d.Tuesday, d.Wednesday, d.Thursday, d.Friday, d.Saturday, d.Sunday, d.RestDays,
               d.PunishMode, f.FinesRulesID, f.BeginAbsentDays, f.EndAbsentDays, f.PunishAmount
          from TP_TAT_Attendance h
         inner join TP_TAT_AttendanceDetail d on d.AttendanceID = h.AttendanceID and d.ValueFlag = 1
          left join TP_TAT_AttFinesRules f on f.AttendanceID = d.AttendanceID and f.JobsID = d.JobsID
         where h.AccountID = In_AccountID
           and tat_in_force(h.AuditStatus, h.ValueFlag, h.BeginAccountMonth, h.EndAccountMonth, In_SalaryTimeS)
         order by h.AttendanceID, d.JobsID, f.BeginAbsentDays;
    open Out_WagesS for
        select h.WagesID, h.WagesName, h.SalaryType, h.BeginAccountMonth, d.JobsID, d.PriceType,
               d.Weight, d.WeightPricing, d.KilnCarNum, d.CarPricing
          from TP_TAT_Wages h
         inner join TP_TAT_WagesDetail d on d.WagesID = h.WagesID and d.ValueFlag = 1
         where h.AccountID = In_AccountID
           and tat_in_force(h.AuditStatus, h.ValueFlag, h.BeginAccountMonth, h.EndAccountMonth, In_SalaryTimeS)
         order by h.WagesID, d.JobsID;
    open Out_WagesE for
        select h.WagesID, h.WagesName, h.SalaryType, h.BeginAccountMonth, g.JobsID, g.GoodsID,
               g.PieceNum, g.Wages, g.PublicWages
          from TP_TAT_Wages h
         inner join TP_TAT_WagesGoodsDetail g on g.WagesID = h.WagesID and g.ValueFlag = 1
         where h.AccountID = In_AccountID
           and tat_in_force(h.AuditStatus, h.ValueFlag, h.BeginAccountMonth, h.EndAccountMonth, In_SalaryTimeS)
         order by h.WagesID, g.JobsID, g.GoodsID;
    open Out_DefectFine for
        select h.DefectFineID, h.DefectFineName, h.SalaryType, h.DefectFine, h.FineType, h.Coefficient,
               h.BeginAccountMonth, d.JobsID, d.GoodsID, d.FineAmount
          from TP_TAT_DefectFine h
         inner join TP_TAT_DefectFineDetail d on d.DefectFineID = h.DefectFineID and d.ValueFlag = 1
         where h.AccountID = In_AccountID
           and tat_in_force(h.AuditStatus, h.ValueFlag, h.BeginAccountMonth, h.EndAccountMonth, In_SalaryTimeS)
         order by h.DefectFineID, d.JobsID, d.GoodsID;
    open Out_Administration for
        select h.AdministrationID, h.AdministrationName, h.SalaryType, h.AdministrationType,
               h.BeginAccountMonth, d.JobsID, d.BaseAmount, d.IsEnd
          from TP_TAT_Administration h
         inner join TP_TAT_AdminDetail d on d.AdministrationID = h.AdministrationID
         where h.AccountID = In_AccountID
           and tat_in_force(h.AuditStatus, h.ValueFlag, h.BeginAccountMonth, h.EndAccountMonth, In_SalaryTimeS)
         order by h.AdministrationID, d.JobsID;
    open Out_Progress for
        select h.ProgressID, h.ProgressName, h.SalaryType, h.BeginAccountMonth, d.JobsID, d.BaseAmount, d.IsEnd
          from TP_TAT_Progress h
         inner join TP_TAT_ProgressDetail d on d.ProgressID = h.ProgressID
         where h.AccountID = In_AccountID
           and tat_in_force(h.AuditStatus, h.ValueFlag, h.BeginAccountMonth, h.EndAccountMonth, In_SalaryTimeS)
         order by h.ProgressID, d.JobsID;
    open Out_Managers for
        select h.ManagerSalaryID, h.ManagerSalaryName, h.BeginAccountMonth, m.ManagersID, m.Manager,
               m.SalaryType, m.SalaryPercent, b.Member
          from TP_TAT_ManagerSalary h
         inner join TP_TAT_Managers m on m.ManagerSalaryID = h.ManagerSalaryID and m.ValueFlag = 1
          left join TP_TAT_Members b on b.ManagersID = m.ManagersID and b.ValueFlag = 1
         where h.AccountID = In_AccountID
           and tat_in_force(h.AuditStatus, h.ValueFlag, h.BeginAccountMonth, h.EndAccountMonth, In_SalaryTimeS)
         order by h.ManagerSalaryID, m.ManagersID, b.Member;
end $$;
