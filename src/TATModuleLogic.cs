/*
 * Static methods read salary configuration items from Oracle and wrap the results for the service
 * layer. The items are defect fines, basic salary, attendance, piece-rate wages, quality,
 * progress, administration and team-leader salary. Search methods pass the caller's entity filters
 * plus the logged-in user's AccountID to a stored procedure that returns a ref cursor. Detail
 * methods take one item's ID and run inline parameterised SQL that keeps only rows with ValueFlag
 * = 1. Every method creates its own connection and closes it in finally, so no state is shared and
 * calls can come in any order. Most methods return a ServiceResultEntity whose Status tells
 * Success, NoData or Exception apart, while GetAllUseStrategy returns a raw DataSet.
 */
using System;
using System.Linq;
using System.Text;
using System.Data;
using Brisalin.LANLEVO.PRD.Basics.BaseResources.Constant;
using Brisalin.LANLEVO.PRD.Basics.DataAccess;
using Brisalin.LANLEVO.PRD.Service.DataModels;
using Brisalin.LANLEVO.PRD.WCF.DataModels;
using Oracle.DataAccess.Client;
using Brisalin.LANLEVO.PRD.Service.CommonModuleLogic;
namespace Brisalin.LANLEVO.PRD.Service.TATModuleLogic
{
    /// <summary>
    /// 工资系统主逻辑实现类
    /// </summary>
    public class TATModuleLogic
    {
        #region 工资项目租赁Logic

        #region 违纪/处罚项目Logic

        /// <summary>
        /// 获取违纪/处罚Logic
        /// </summary>
        /// <param name="dfEntity">违纪/处罚实体类</param>
        /// <param name="userInfo">登录用户信息</param>
        /// <returns>ServiceResultEntity实体类</returns>
        public static ServiceResultEntity GetDefectFine(DefectFineEntity dfEntity, SUserInfo userInfo)
        {
            // The result is filled in along exactly one of three paths: NoData with a message,
            // Success with Data, or Exception with the caught exception.
            ServiceResultEntity result = new ServiceResultEntity();

            // A fresh connection is made for this call alone; no connection outlives the method,
            // so concurrent calls never share one.
            IDBConnection dbCon = ClsDbFactory.CreateDBConnection(DataBaseType.Oracle, DataManager.ConnectionString);
            try
            {
                // Open must come before ExecStoredProcedure. If Open throws, the catch records the
                // exception and the finally block sees a closed state, so Close is skipped.
                dbCon.Open();
                // Each name must match an argument of PRO_PM_GetDefectFine. AccountID comes from
                // userInfo rather than dfEntity, so the search is always limited to the logged-in
                // user's account whatever the entity carries. The four Date parameters form two
                // S/E pairs, one pair for the begin month and one for the end month. Out_Result is
                // the ref cursor that comes back as a table.
                OracleParameter[] parameters = new OracleParameter[] 
                {
                    new OracleParameter("In_DefectFineID"         ,OracleDbType.Int32  , dfEntity.DefectFineID         ,ParameterDirection.Input), 
                    new OracleParameter("In_AccountID"            ,OracleDbType.Int32  , userInfo.AccountID            ,ParameterDirection.Input), 
                    new OracleParameter("In_DefectFineName"       ,OracleDbType.Varchar2  , dfEntity.DefectFineName       ,ParameterDirection.Input), 
                    new OracleParameter("In_SalaryType"           ,OracleDbType.Int32  , dfEntity.SalaryType           ,ParameterDirection.Input), 
                    new OracleParameter("In_DefectFine"           ,OracleDbType.Int32  , dfEntity.DefectFine           ,ParameterDirection.Input), 
                    new OracleParameter("In_FineType"             ,OracleDbType.Int32  , dfEntity.FineType             ,ParameterDirection.Input),
                    new OracleParameter("In_BeginAccountMonthS"   ,OracleDbType.Date   , dfEntity.BeginAccountMonth    ,ParameterDirection.Input),
                    new OracleParameter("In_BeginAccountMonthE"   ,OracleDbType.Date   , dfEntity.BeginAccountMonthEnd ,ParameterDirection.Input),
                    new OracleParameter("In_EndAccountMonthS"     ,OracleDbType.Date   , dfEntity.EndAccountMonth      ,ParameterDirection.Input),
                    new OracleParameter("In_EndAccountMonthE"     ,OracleDbType.Date   , dfEntity.EndAccountMonthEnd   ,ParameterDirection.Input),
                    new OracleParameter("In_Remarks"              ,OracleDbType.Varchar2  , dfEntity.Remarks              ,ParameterDirection.Input), 
                    new OracleParameter("In_AuditStatus"          ,OracleDbType.Int32  , dfEntity.AuditStatus          ,ParameterDirection.Input), 
                    new OracleParameter("Out_Result"              ,OracleDbType.RefCursor,                              ParameterDirection.Output) 
                };
                
                // The procedure's ref cursor comes back as a table inside this DataSet, and no
                // other processing is done on it here.
                DataSet dsResult = dbCon.ExecStoredProcedure("PRO_PM_GetDefectFine", parameters);

                // The order of the two checks matters. Tables[0] is read only after Tables.Count
                // is known to be non-zero; with zero tables, indexing first would throw and the
                // call would end up in the catch instead of returning NoData.
                if (dsResult.Tables.Count == 0 || dsResult.Tables[0].Rows.Count == 0)
                {
                    // 没有取得有效数据
                    result.Status = ServiceResultStatus.NoData;
                    // Data is left unset on this path, so a caller must test Status before reading
                    // Data.
                    result.Message = Basics.BaseResources.Messages.MSG_CMN_I002;
                }
                else
                {
                    // 取得数据成功
                    result.Status = ServiceResultStatus.Success;
                    // The whole DataSet is handed back, including any extra tables the procedure
                    // might produce, not just Tables[0].
                    result.Data = dsResult;
                }
                // Returning from inside try still runs the finally block, so the connection is
                // closed before the caller sees the result.
                return result;
            }
            catch (Exception ex)
            {
                // Failures from Open, from binding or from the procedure are reported through
                // Status and Exception instead of being thrown, so a caller that ignores Status
                // will not notice them.
                result.Status = ServiceResultStatus.Exception;
                result.Exception = ex;
                return result;
            }
            finally
            {
                // Close is called only when the connection is actually open, which covers the case
                // where Open itself failed.
                if (dbCon.ConnState == ConnectionState.Open)
                {
                    dbCon.Close();
                }
            }
        }

        /// <summary>
        /// Loads the detail of one defect-fine item as two tables: the jobs it covers and its
        /// per-goods fine amounts. The filter is DefectFineID alone, with no AccountID condition.
        /// </summary>
        public static ServiceResultEntity GetDefectFineDetailById(int DefectId)
        {
            ServiceResultEntity result = new ServiceResultEntity();
            IDBConnection dbCon = ClsDbFactory.CreateDBConnection(DataBaseType.Oracle, DataManager.ConnectionString);
            // Tables are added in a fixed order, with index 0 for jobs and index 1 for goods.
            // Callers that read by index depend on that order.
            DataSet ds = new DataSet();
            try
            {
                StringBuilder querySelect = new StringBuilder();
                // Distinct collapses repeated jobs. Detail rows (job 5, goods 1) and (job 5, goods
                // 2) give one row for job 5. The inner join drops detail rows whose job is missing
                // from TP_MST_JOBS. isHave is a constant 1 on every row, not a stored column.
                querySelect.Append(@"Select Distinct detail.jobsId,jobs.jobscode,jobs.jobsname,1 as isHave
                               From TP_TAT_DefectFineDetail detail
                               Inner join TP_MST_JOBS jobs
                               On detail.jobsid = jobs.jobsid
                               where detail.DefectFineID = :DefectFineID and detail.ValueFlag = 1");
                // The parameter name carries the same ":DefectFineID" spelling as the bind
                // variable in the SQL text.
                OracleParameter[] parameters = new OracleParameter[] 
                {
                    new OracleParameter(":DefectFineID"       ,OracleDbType.Int32  , DefectId     ,ParameterDirection.Input) 
                    
                };
                // This method never calls dbCon.Open, so the finally block closes the connection
                // only if GetSqlResultToDt leaves it open.
                DataTable dt =  dbCon.GetSqlResultToDt(querySelect.ToString(), parameters);//查首页表

                ds.Tables.Add(dt);

                // Clearing the builder lets it be reused. Without Clear, the second SELECT would
                // be appended to the first and the text would not parse as one statement.
                querySelect.Clear();
                // One row per detail line, carrying its JobsID, GoodsId and FinEamount. The same
                // DefectFineID and ValueFlag filter applies. The inner join drops lines whose
                // goods are missing from TP_MST_GOODS.
                querySelect.Append(@"select detail.defectfineid,detail.JobsID,detail.GoodsId,
                               detail.FinEamount,goods.goodscode,goods.goodsname 
                               from TP_TAT_DefectFineDetail detail
                               inner join TP_MST_GOODS goods 
                               on detail.goodsid = goods.goodsid
                               where detail.DefectFineID = :DefectFineID and detail.ValueFlag = 1");

                // A new array is built for the second query with the same DefectId value, rather
                // than passing the first array again.
                parameters = new OracleParameter[] 
                {
                    new OracleParameter(":DefectFineID"       ,OracleDbType.Int32  , DefectId     ,ParameterDirection.Input) 
                    
                };

                // Both queries share this one connection object inside the same try, so a failure
                // in either leaves no partial result: the catch replaces it.
                DataTable dt2 = dbCon.GetSqlResultToDt(querySelect.ToString(), parameters);//查详细表
                ds.Tables.Add(dt2);


                // Success is set even when both tables are empty; this method has no NoData path.
                result.Status = ServiceResultStatus.Success;
                // The DataSet goes into Result, not Data as in the other methods here, so callers
                // of this method must read Result.
                result.Result = ds;
                return result;
            }
            catch (Exception ex)
            {
                // As in GetDefectFine, the exception is stored and returned, not rethrown.
                result.Status = ServiceResultStatus.Exception;
                result.Exception = ex;
                return result;
            }
            finally
            {
                if (dbCon.ConnState == ConnectionState.Open)
                {
                    dbCon.Close();
                }
            }
        }

        #endregion

        #region 基本工资项目Logic

        /// <summary>
        /// 获取基本工资项目Logic
        /// </summary>
        /// <param name="basicSalaryEntity">基本工资项目实体类</param>
        /// <param name="userInfo">登录用户信息</param>
        /// <returns>ServiceResultEntity实体类</returns>
        public static ServiceResultEntity GetBasicSalary(BasicSalaryEntity basicSalaryEntity, SUserInfo userInfo)
        {
            // Same flow as GetDefectFine: build parameters, call the procedure, then map an empty
            // or missing first table to NoData.
            ServiceResultEntity result = new ServiceResultEntity();

            // Each call gets its own Oracle connection, released in finally.
            IDBConnection dbCon = ClsDbFactory.CreateDBConnection(DataBaseType.Oracle, DataManager.ConnectionString);
            try
            {
                // Opened before the procedure call; a failure here is caught below and returned as
                // the Exception status.
                dbCon.Open();
                // Unlike the defect-fine search, there are no fine-amount or fine-type filters.
                // The remaining filters are the ID, name, salary type, two month ranges, remarks
                // and audit status. AccountID again comes from the user, not the entity.
                OracleParameter[] parameters = new OracleParameter[] 
                {
                    new OracleParameter("In_BasicSalaryID"        ,OracleDbType.Int32  , basicSalaryEntity.BasicSalaryID         ,ParameterDirection.Input), 
                    new OracleParameter("In_AccountID"            ,OracleDbType.Int32  , userInfo.AccountID            ,ParameterDirection.Input), 
                    new OracleParameter("In_BasicSalaryName"      ,OracleDbType.Varchar2  , basicSalaryEntity.BasicSalaryName      ,ParameterDirection.Input), 
                    new OracleParameter("In_SalaryType"           ,OracleDbType.Int32  , basicSalaryEntity.SalaryType           ,ParameterDirection.Input), 
                    new OracleParameter("In_BeginAccountMonthS"   ,OracleDbType.Date   , basicSalaryEntity.BeginAccountMonth    ,ParameterDirection.Input),
                    new OracleParameter("In_BeginAccountMonthE"   ,OracleDbType.Date   , basicSalaryEntity.BeginAccountMonthEnd ,ParameterDirection.Input),
                    new OracleParameter("In_EndAccountMonthS"     ,OracleDbType.Date   , basicSalaryEntity.EndAccountMonth      ,ParameterDirection.Input),
                    new OracleParameter("In_EndAccountMonthE"     ,OracleDbType.Date   , basicSalaryEntity.EndAccountMonthEnd   ,ParameterDirection.Input),
                    new OracleParameter("In_Remarks"              ,OracleDbType.Varchar2  , basicSalaryEntity.Remarks              ,ParameterDirection.Input), 
                    new OracleParameter("In_AuditStatus"          ,OracleDbType.Int32  , basicSalaryEntity.AuditStatus          ,ParameterDirection.Input), 
                    new OracleParameter("Out_Result"              ,OracleDbType.RefCursor,                              ParameterDirection.Output) 
                };

                // Runs PRO_PM_GetBasicSalary and gathers its Out_Result cursor into the DataSet.
                DataSet dsResult = dbCon.ExecStoredProcedure("PRO_PM_GetBasicSalary", parameters);

                // Count is checked first so that Tables[0] is never indexed on an empty
                // collection.
                if (dsResult.Tables.Count == 0 || dsResult.Tables[0].Rows.Count == 0)
                {
                    // 没有取得有效数据
                    result.Status = ServiceResultStatus.NoData;
                    // Data stays unset with NoData; only the message is filled.
                    result.Message = Basics.BaseResources.Messages.MSG_CMN_I002;
                }
                else
                {
                    // 取得数据成功
                    result.Status = ServiceResultStatus.Success;
                    // Data is set only on this branch, so a non-null Data implies at least one row
                    // in the first table.
                    result.Data = dsResult;
                }
                return result;
            }
            catch (Exception ex)
            {
                result.Status = ServiceResultStatus.Exception;
                result.Exception = ex;
                // The exception is returned inside the result; the caller decides how to surface
                // it.
                return result;
            }
            finally
            {
                if (dbCon.ConnState == ConnectionState.Open)
                {
                    dbCon.Close();
                }
            }
        }

        /// <summary>
        /// 根据基本工资ID获取该ID下的所有工种以及工资
        /// </summary>
        /// <param name="BasicSalaryID">基本工资项目ID</param>
        public static ServiceResultEntity GetBasicSalaryDetailById(int BasicSalaryID,SUserInfo sUserInfo)
        {
            // Returns the per-job basic salary, subsidy and minimum salary rows of one
            // basic-salary item. Unlike the defect-fine detail, the rows are limited to the
            // caller's AccountID.
            ServiceResultEntity result = new ServiceResultEntity();
            IDBConnection dbCon = ClsDbFactory.CreateDBConnection(DataBaseType.Oracle, DataManager.ConnectionString);
            // Holds the single result table added below; it is returned even when that table has
            // no rows.
            DataSet ds = new DataSet();
            try
            {
                StringBuilder querySelect = new StringBuilder();
                // Keeps only active rows (valueflag = 1) for both the account and the item. The
                // inner join drops rows whose job has no TP_MST_JOBS entry, so the job code and
                // name are always present in what is returned.
                querySelect.Append(@"Select bs.basicsalaryid,bs.jobsid,jobs.jobscode,jobs.jobsname,bs.basicsalary,bs.subsidy,bs.minimumsalary,
                                 bs.accountid,bs.valueflag,bs.createtime,bs.createuserid,bs.updatetime,bs.updateuserid,bs.optimestamp
                                 from TP_TAT_BasicSalaryDetail bs
                                 inner join TP_MST_JOBS jobs
                                 On bs.jobsid = jobs.jobsid
                                 where bs.AccountID = :AccountID
                                 and bs.BasicSalaryID = :BasicSalaryID
                                 and bs.valueflag = 1");
                // Two bind values: the item ID from the argument and the AccountID from sUserInfo.
                OracleParameter[] parameters = new OracleParameter[] 
                {
                    new OracleParameter(":BasicSalaryID"       ,OracleDbType.Int32  , BasicSalaryID     ,ParameterDirection.Input), 
                    new OracleParameter(":AccountID"       ,OracleDbType.Int32  , sUserInfo.AccountID     ,ParameterDirection.Input) 
                    
                };
                // There is no explicit Open before this call; the finally block closes only if the
                // connection ends up open.
                DataTable dt = dbCon.GetSqlResultToDt(querySelect.ToString(), parameters);

                ds.Tables.Add(dt);

                // Success is set regardless of row count, so an empty table means the item has no
                // active jobs for this account.
                result.Status = ServiceResultStatus.Success;
                result.Data = ds;
                return result;
            }
            catch (Exception ex)
            {
                result.Status = ServiceResultStatus.Exception;
                result.Exception = ex;
                return result;
            }
            finally
            {
                if (dbCon.ConnState == ConnectionState.Open)
                {
                    dbCon.Close();
                }
            }
        }

        #endregion

        #region 考勤项目Logic

        /// <summary>
        /// Search for attendance items through PRO_PM_GetAttendance. Unlike the other searches
        /// here, it takes no SalaryType filter.
        /// </summary>
        public static ServiceResultEntity GetAttendance(AttendanceEntity attendanceEntity, SUserInfo userInfo)
        {
            ServiceResultEntity result = new ServiceResultEntity();

            // Connection scoped to this call.
            IDBConnection dbCon = ClsDbFactory.CreateDBConnection(DataBaseType.Oracle, DataManager.ConnectionString);
            try
            {
                dbCon.Open();
                // Filters are the ID, name, the two month ranges, remarks and audit status, plus
                // the logged-in user's AccountID. Out_Result receives the rows.
                OracleParameter[] parameters = new OracleParameter[] 
                {
                    new OracleParameter("In_AttendanceID"        ,OracleDbType.Int32  , attendanceEntity.AttendanceID         ,ParameterDirection.Input), 
                    new OracleParameter("In_AccountID"            ,OracleDbType.Int32  , userInfo.AccountID            ,ParameterDirection.Input), 
                    new OracleParameter("In_AttendanceName"      ,OracleDbType.Varchar2  , attendanceEntity.AttendanceName      ,ParameterDirection.Input), 
                    new OracleParameter("In_BeginAccountMonthS"   ,OracleDbType.Date   , attendanceEntity.BeginAccountMonth    ,ParameterDirection.Input),
                    new OracleParameter("In_BeginAccountMonthE"   ,OracleDbType.Date   , attendanceEntity.BeginAccountMonthEnd ,ParameterDirection.Input),
                    new OracleParameter("In_EndAccountMonthS"     ,OracleDbType.Date   , attendanceEntity.EndAccountMonth      ,ParameterDirection.Input),
                    new OracleParameter("In_EndAccountMonthE"     ,OracleDbType.Date   , attendanceEntity.EndAccountMonthEnd   ,ParameterDirection.Input),
                    new OracleParameter("In_Remarks"              ,OracleDbType.Varchar2  , attendanceEntity.Remarks              ,ParameterDirection.Input), 
                    new OracleParameter("In_AuditStatus"          ,OracleDbType.Int32  , attendanceEntity.AuditStatus          ,ParameterDirection.Input), 
                    new OracleParameter("Out_Result"              ,OracleDbType.RefCursor,                              ParameterDirection.Output) 
                };

                // The DataSet holds what the procedure's cursor returned.
                DataSet dsResult = dbCon.ExecStoredProcedure("PRO_PM_GetAttendance", parameters);

                // An empty result and a missing table are treated alike, as NoData.
                if (dsResult.Tables.Count == 0 || dsResult.Tables[0].Rows.Count == 0)
                {
                    // 没有取得有效数据
                    result.Status = ServiceResultStatus.NoData;
                    result.Message = Basics.BaseResources.Messages.MSG_CMN_I002;
                }
                else
                {
                    // 取得数据成功
                    result.Status = ServiceResultStatus.Success;
                    // Only the success path carries the DataSet back.
                    result.Data = dsResult;
                }
                return result;
            }
            catch (Exception ex)
            {
                result.Status = ServiceResultStatus.Exception;
                // The exception is stored and returned, not rethrown.
                result.Exception = ex;
                return result;
            }
            finally
            {
                if (dbCon.ConnState == ConnectionState.Open)
                {
                    // Closed here on every path where it was opened.
                    dbCon.Close();
                }
            }
        }

        /// <summary>
        /// Lists the jobs attached to one attendance item for the caller's account, one row per
        /// active detail row. Each row carries the constant column isHave = 1.
        /// </summary>
        public static ServiceResultEntity GetAttendanceEntityById(int AttendanceID, SUserInfo sUserInfo)
        {
            ServiceResultEntity result = new ServiceResultEntity();
            IDBConnection dbCon = ClsDbFactory.CreateDBConnection(DataBaseType.Oracle, DataManager.ConnectionString);
            DataSet ds = new DataSet();
            try
            {
                StringBuilder querySelect = new StringBuilder();
                // The inner join on TP_MST_JOBS supplies the job code and name, and rows without a
                // matching job are dropped. Only ValueFlag = 1 rows count.
                querySelect.Append(@"Select at.AttendanceID,at.jobsid,jobs.jobscode,jobs.jobsname,
                                 at.accountid,at.valueflag,at.createtime,at.createuserid,at.updatetime,at.updateuserid,at.optimestamp,1 as isHave
                                 from TP_TAT_AttendanceDetail at
                                 inner join TP_MST_JOBS jobs
                                 On at.jobsid = jobs.jobsid
                                 where at.AccountID = :AccountID
                                 and at.AttendanceID = :AttendanceID
                                 and at.valueflag = 1");
                // The item ID comes from the argument; the AccountID comes from the logged-in
                // user.
                OracleParameter[] parameters = new OracleParameter[] 
                {
                    new OracleParameter(":AttendanceID"       ,OracleDbType.Int32  , AttendanceID     ,ParameterDirection.Input), 
                    new OracleParameter(":AccountID"       ,OracleDbType.Int32  , sUserInfo.AccountID     ,ParameterDirection.Input) 
                    
                };
                DataTable dt = dbCon.GetSqlResultToDt(querySelect.ToString(), parameters);

                ds.Tables.Add(dt);

                // Success even when no jobs match; an empty table is the "none" answer.
                result.Status = ServiceResultStatus.Success;
                result.Data = ds;
                return result;
            }
            catch (Exception ex)
            {
                result.Status = ServiceResultStatus.Exception;
                result.Exception = ex;
                return result;
            }
            finally
            {
                if (dbCon.ConnState == ConnectionState.Open)
                {
                    dbCon.Close();
                }
            }
        }

        /// <summary>
        /// Fetches one job's attendance settings within one attendance item: rest mode, the seven
        /// weekday columns, rest days and punish mode. The rows are narrowed by attendance ID, job
        /// ID and the caller's account.
        /// </summary>
        public static ServiceResultEntity GetAttendanceDetail(AttendanceDetailEntity attendanceDetailEntity, SUserInfo userInfo)
        {
            ServiceResultEntity result = new ServiceResultEntity();

            IDBConnection dbCon = ClsDbFactory.CreateDBConnection(DataBaseType.Oracle, DataManager.ConnectionString);
            DataSet ds = new DataSet();
            try
            {
                StringBuilder querySelect = new StringBuilder();
                // Selects straight from TP_TAT_AttendanceDetail without joins. A row is returned
                // only while ValueFlag = 1, so an inactive setting yields an empty table, not a
                // row.
                querySelect.Append(@"Select AttendanceID,JobsID,RestmMode,Monday,Tuesday,Wednesday,Thursday,Friday,Saturday,Sunday,RestDays,PunishMode,
                               AccountID,ValueFlag,CreateTime,CreateUserID,UpdateTime,UpdateUserID,OPTimeStamp 
                               From TP_TAT_AttendanceDetail 
                               where AccountID = :AccountID and ValueFlag = 1 and AttendanceID = :AttendanceID and JobsID = :JobsID 
                                     ");
                // AttendanceID and JobsID come from the detail entity; AccountID comes from
                // userInfo, so the entity's own account value, if any, is not used.
                OracleParameter[] parameters = new OracleParameter[] 
                {
                    new OracleParameter(":AttendanceID"       ,OracleDbType.Int32  , attendanceDetailEntity.AttendanceID     ,ParameterDirection.Input), 
                    new OracleParameter(":AccountID"       ,OracleDbType.Int32  , userInfo.AccountID     ,ParameterDirection.Input),
                    new OracleParameter(":JobsID"       ,OracleDbType.Int32  , attendanceDetailEntity.JobsID     ,ParameterDirection.Input) 
                    
                };

                DataTable dt = dbCon.GetSqlResultToDt(querySelect.ToString(), parameters);
                ds.Tables.Add(dt);


                // No NoData branch; callers detect "not configured" by an empty Tables[0].
                result.Status = ServiceResultStatus.Success;
                result.Data = ds;
                return result;
            }
            catch (Exception ex)
            {
                result.Status = ServiceResultStatus.Exception;
                result.Exception = ex;
                return result;
            }
            finally
            {
                if (dbCon.ConnState == ConnectionState.Open)
                {
                    dbCon.Close();
                }
            }
        }

        /// <summary>
        /// Returns the absence fine rules for one job in one attendance item. Each rule gives a
        /// range of absent days and a punish amount.
        /// </summary>
        public static ServiceResultEntity GetAttFinesRulesById(int AttendanceID, int JobsID,SUserInfo sUserInfo)
        {
            ServiceResultEntity result = new ServiceResultEntity();
            IDBConnection dbCon = ClsDbFactory.CreateDBConnection(DataBaseType.Oracle, DataManager.ConnectionString);
            DataSet ds = new DataSet();
            try
            {
                StringBuilder querySelect = new StringBuilder();
                // The join matches on both job and attendance ID, so rules of the same job under
                // another attendance item are excluded. Each rule makes its own row with the
                // detail columns repeated; two rules, for 0 to 2 days and 3 to 5 days, give two
                // rows. The ValueFlag condition is applied to the attendance detail row only.
                querySelect.Append(@"Select at.AttendanceID,at.jobsid,afr.FinesRulesID,afr.BeginAbsentDays,afr.EndAbsentDays,afr.PunishAmount,
                                 at.accountid,at.valueflag,at.createtime,at.createuserid,at.updatetime,at.updateuserid,at.optimestamp 
                                 from TP_TAT_AttendanceDetail at 
                                 inner join TP_TAT_AttFinesRules afr 
                                 On at.jobsid = afr.jobsid 
                                 and at.AttendanceID = afr.AttendanceID 
                                 where at.AccountID = :AccountID 
                                 and at.AttendanceID = :AttendanceID 
                                 and at.JobsID=:JobsID 
                                 and at.valueflag = 1");
                // Three bind values: attendance and job from the arguments, account from the user.
                OracleParameter[] parameters = new OracleParameter[] 
                {
                    new OracleParameter(":AttendanceID"       ,OracleDbType.Int32  , AttendanceID     ,ParameterDirection.Input), 
                    new OracleParameter(":JobsID"             ,OracleDbType.Int32  , JobsID           ,ParameterDirection.Input), 
                    new OracleParameter(":AccountID"          ,OracleDbType.Int32  , sUserInfo.AccountID ,ParameterDirection.Input) 
                    
                };
                DataTable dt = dbCon.GetSqlResultToDt(querySelect.ToString(), parameters);

                ds.Tables.Add(dt);

                // Success is set even with no rules found.
                result.Status = ServiceResultStatus.Success;
                result.Data = ds;
                return result;
            }
            catch (Exception ex)
            {
                result.Status = ServiceResultStatus.Exception;
                result.Exception = ex;
                return result;
            }
            finally
            {
                if (dbCon.ConnState == ConnectionState.Open)
                {
                    dbCon.Close();
                }
            }
        }

        #endregion

        #region 计件工资项目Logic

        /// <summary>
        /// 获取计件工资项目Logic
        /// </summary>
        /// <param name="wagesEntity">计件工资项目实体类</param>
        /// <param name="userInfo">登录用户信息</param>
        /// <returns>ServiceResultEntity实体类</returns>
        public static ServiceResultEntity GetWages(WagesEntity wagesEntity, SUserInfo userInfo)
        {
            // Search for piece-rate wage items through PRO_PM_GetWages, in the same shape as the
            // basic-salary search.
            ServiceResultEntity result = new ServiceResultEntity();

            IDBConnection dbCon = ClsDbFactory.CreateDBConnection(DataBaseType.Oracle, DataManager.ConnectionString);
            try
            {
                dbCon.Open();
                // Filters are the ID, name, salary type, two month ranges, remarks and audit
                // status, plus the logged-in user's AccountID.
                OracleParameter[] parameters = new OracleParameter[] 
                {
                    new OracleParameter("In_WagesID"        ,OracleDbType.Int32  , wagesEntity.WagesID         ,ParameterDirection.Input), 
                    new OracleParameter("In_AccountID"            ,OracleDbType.Int32  , userInfo.AccountID            ,ParameterDirection.Input), 
                    new OracleParameter("In_WagesName"      ,OracleDbType.Varchar2  , wagesEntity.WagesName      ,ParameterDirection.Input), 
                    new OracleParameter("In_SalaryType"           ,OracleDbType.Int32  , wagesEntity.SalaryType           ,ParameterDirection.Input), 
                    new OracleParameter("In_BeginAccountMonthS"   ,OracleDbType.Date   , wagesEntity.BeginAccountMonth    ,ParameterDirection.Input),
                    new OracleParameter("In_BeginAccountMonthE"   ,OracleDbType.Date   , wagesEntity.BeginAccountMonthEnd ,ParameterDirection.Input),
                    new OracleParameter("In_EndAccountMonthS"     ,OracleDbType.Date   , wagesEntity.EndAccountMonth      ,ParameterDirection.Input),
                    new OracleParameter("In_EndAccountMonthE"     ,OracleDbType.Date   , wagesEntity.EndAccountMonthEnd   ,ParameterDirection.Input),
                    new OracleParameter("In_Remarks"              ,OracleDbType.Varchar2  , wagesEntity.Remarks              ,ParameterDirection.Input), 
                    new OracleParameter("In_AuditStatus"          ,OracleDbType.Int32  , wagesEntity.AuditStatus          ,ParameterDirection.Input), 
                    new OracleParameter("Out_Result"              ,OracleDbType.RefCursor,                              ParameterDirection.Output) 
                };

                // The result cursor arrives as the first table of the DataSet.
                DataSet dsResult = dbCon.ExecStoredProcedure("PRO_PM_GetWages", parameters);

                // NoData when there is no table or no row; Success otherwise.
                if (dsResult.Tables.Count == 0 || dsResult.Tables[0].Rows.Count == 0)
                {
                    // 没有取得有效数据
                    result.Status = ServiceResultStatus.NoData;
                    result.Message = Basics.BaseResources.Messages.MSG_CMN_I002;
                }
                else
                {
                    // 取得数据成功
                    result.Status = ServiceResultStatus.Success;
                    // Data is assigned only when rows exist.
                    result.Data = dsResult;
                }
                return result;
            }
            catch (Exception ex)
            {
                result.Status = ServiceResultStatus.Exception;
                result.Exception = ex;
                return result;
            }
            finally
            {
                if (dbCon.ConnState == ConnectionState.Open)
                {
                    dbCon.Close();
                }
            }
        }

        /// <summary>
        /// Lists the jobs of one wage item with their price type and, for some price types, a count
        /// and a unit price. There is no AccountID filter, only WagesID and ValueFlag.
        /// </summary>
        public static ServiceResultEntity GetWagesDetailById(int WagesId)
        {
            ServiceResultEntity result = new ServiceResultEntity();
            IDBConnection dbCon = ClsDbFactory.CreateDBConnection(DataBaseType.Oracle, DataManager.ConnectionString);
            DataSet ds = new DataSet();
            try
            {
                StringBuilder querySelect = new StringBuilder();
                // decode chooses columns by pricetype. For 3 it returns Kilncarnum and CarPricing;
                // for 4 it returns Weight and WeightPricing; for 0, 1, 2 or any other value both
                // come back null. For example, a row with pricetype 4 and Weight 500 yields
                // OneCount 500 and OnePrice from WeightPricing. isHave is a constant 1.
                querySelect.Append(@"Select detail.wagesid,jobs.jobscode,jobs.jobsname,detail.jobsid,detail.pricetype,
                               decode(detail.pricetype, 0, null, 1, null,2, null,3, detail.Kilncarnum,4, detail.Weight, null) as OneCount,
                               decode(detail.pricetype,0, null, 1, null,2, null,3, detail.CarPricing,4, detail.WeightPricing, null) as OnePrice,
                               1 as isHave
                               From TP_TAT_WagesDetail detail
                               Inner join TP_MST_JOBS jobs
                               On detail.jobsid = jobs.jobsid
                               where detail.WagesID = :WagesID and detail.ValueFlag = 1");
                // A single bind value, the wage item ID.
                OracleParameter[] parameters = new OracleParameter[] 
                {
                    new OracleParameter(":WagesID"       ,OracleDbType.Int32  , WagesId     ,ParameterDirection.Input) 
                    
                };
                DataTable dt = dbCon.GetSqlResultToDt(querySelect.ToString(), parameters);

                ds.Tables.Add(dt);

                // Success even when the table is empty.
                result.Status = ServiceResultStatus.Success;
                result.Data = ds;
                return result;
            }
            catch (Exception ex)
            {
                result.Status = ServiceResultStatus.Exception;
                result.Exception = ex;
                return result;
            }
            finally
            {
                if (dbCon.ConnState == ConnectionState.Open)
                {
                    dbCon.Close();
                }
            }
        }

        /// <summary>
        /// 根据计件项目ID 工种ID 获取该计件项目下的该工种是否分产品
        /// </summary>
        public static ServiceResultEntity GetWagesGoodsDetail(int WagesId,int JobsId)
        {
            // Returns the per-goods detail of one job within one wage item. An empty table means
            // the job has no goods-level rows.
            ServiceResultEntity result = new ServiceResultEntity();
            IDBConnection dbCon = ClsDbFactory.CreateDBConnection(DataBaseType.Oracle, DataManager.ConnectionString);
            DataSet ds = new DataSet();
            try
            {
                StringBuilder querySelect = new StringBuilder();
                // Select * returns every column of all three joined tables, so the result's
                // columns change whenever any of those tables changes. Rows whose job or goods are
                // missing from the master tables are dropped by the inner joins.
                querySelect.Append(@"Select * From TP_TAT_WagesGoodsDetail detail
                               Inner join TP_MST_JOBS jobs
                               On detail.jobsid = jobs.jobsid
                               Inner join TP_MST_Goods goods
                               On Detail.goodsid = goods.goodsid
                               where detail.WagesID = :WagesID 
                               and detail.JobsId = :JobsId and detail.ValueFlag = 1");
                // WagesID and JobsId come from the arguments; there is no account filter.
                OracleParameter[] parameters = new OracleParameter[] 
                {
                    new OracleParameter(":WagesID"       ,OracleDbType.Int32  , WagesId     ,ParameterDirection.Input) ,
                    new OracleParameter(":JobsId"       ,OracleDbType.Int32  , JobsId     ,ParameterDirection.Input) 
                    
                };
                DataTable dt = dbCon.GetSqlResultToDt(querySelect.ToString(), parameters);

                ds.Tables.Add(dt);

                // No NoData path; emptiness is left to the caller.
                result.Status = ServiceResultStatus.Success;
                result.Data = ds;
                return result;
            }
            catch (Exception ex)
            {
                result.Status = ServiceResultStatus.Exception;
                result.Exception = ex;
                return result;
            }
            finally
            {
                if (dbCon.ConnState == ConnectionState.Open)
                {
                    dbCon.Close();
                }
            }
        }
        #endregion

        #region 质量奖惩租赁Logic

        /// <summary>
        /// Search for quality items through PRO_TAT_GetQualityData. The month bounds are sent as
        /// NVarchar2 strings, not dates, so their format is whatever the entity's string properties
        /// hold.
        /// </summary>
        public static ServiceResultEntity GetQuality(QualityEntity quality, SUserInfo userInfo)
        {
            ServiceResultEntity result = new ServiceResultEntity();
            IDBConnection dbCon = ClsDbFactory.CreateDBConnection(DataBaseType.Oracle, DataManager.ConnectionString);
            try
            {
                dbCon.Open();
                // Names here are lower-case in_ and must match the procedure's arguments. The four
                // month bounds are start/end pairs for the begin month and the end month.
                OracleParameter[] parameters = new OracleParameter[] 
                {
                    new OracleParameter("in_qualityId"  			  	  ,OracleDbType.Int32    , quality.QualityID  		         ,ParameterDirection.Input),
                    new OracleParameter("in_qualityName"        		  ,OracleDbType.NVarchar2  , quality.QualityName    				 ,ParameterDirection.Input), 
                    new OracleParameter("in_remarks"        		  	  ,OracleDbType.NVarchar2  , quality.Remarks 						 ,ParameterDirection.Input),
                    new OracleParameter("in_salaryType"   			  	  ,OracleDbType.Int32    , quality.SalaryType  	         ,ParameterDirection.Input), 
                    new OracleParameter("in_auditStatus"  			  	  ,OracleDbType.Int32    , quality.AuditStatus  	         ,ParameterDirection.Input),
                    new OracleParameter("in_beginAccountMonthStart" 	  ,OracleDbType.NVarchar2     , quality.BeginAccountMonthStart     ,ParameterDirection.Input),
                    new OracleParameter("in_beginAccountMonthEnd"  		  ,OracleDbType.NVarchar2     , quality.BeginAccountMonthEnd       ,ParameterDirection.Input),
                    new OracleParameter("in_endAccountMonthStart"   	  ,OracleDbType.NVarchar2     , quality.EndAccountMonthStart       ,ParameterDirection.Input),
                    new OracleParameter("in_endAccountMonthEnd"  		  ,OracleDbType.NVarchar2     , quality.EndAccountMonthEnd         ,ParameterDirection.Input),
                    new OracleParameter("In_AccountID"       			  ,OracleDbType.Int32    , userInfo.AccountID         	     ,ParameterDirection.Input), 
                    new OracleParameter("Out_Result"        			  ,OracleDbType.RefCursor , ParameterDirection.Output) 
                };

                // The single Out_Result cursor becomes the first table.
                DataSet dsResult = dbCon.ExecStoredProcedure("PRO_TAT_GetQualityData", parameters);

                // Same emptiness test as the other searches; Tables[0] is read only after the
                // count check passes.
                if (dsResult.Tables.Count == 0 || dsResult.Tables[0].Rows.Count == 0)
                {
                    // 没有取得有效数据
                    result.Status = ServiceResultStatus.NoData;
                    result.Message = Basics.BaseResources.Messages.MSG_CMN_I002;
                }
                else
                {
                    // 取得数据成功
                    result.Status = ServiceResultStatus.Success;
                }
                // Unlike the PRO_PM searches, Data is set on both branches, so with NoData the
                // caller still receives the empty DataSet.
                result.Data = dsResult;
                return result;
            }
            catch (Exception ex)
            {
                // Exceptions are rethrown instead of being wrapped, so no Exception status ever
                // comes from this method; the finally block still closes the connection.
                throw ex;
            }
            finally
            {
                if (dbCon.ConnState == ConnectionState.Open)
                {
                    dbCon.Close();
                }
            }
        }

        /// <summary>
        /// Loads one quality item's detail through two output cursors, out_resultDetail and
        /// out_resultGoods, giving up to two tables.
        /// </summary>
        public static ServiceResultEntity GetQualityDetailById(int qualityID) 
        {
            ServiceResultEntity result = new ServiceResultEntity();
            IDBConnection dbCon = ClsDbFactory.CreateDBConnection(DataBaseType.Oracle, DataManager.ConnectionString);
            try
            {
                dbCon.Open();
                // Only the item ID goes in; there is no AccountID parameter.
                OracleParameter[] parameters = new OracleParameter[] 
                {
                    new OracleParameter("in_qualityId"     ,OracleDbType.Int32    , qualityID  		         ,ParameterDirection.Input),
                    new OracleParameter("out_resultDetail" ,OracleDbType.RefCursor  , ParameterDirection.Output),
                    new OracleParameter("out_resultGoods"  ,OracleDbType.RefCursor  , ParameterDirection.Output) 
                };

                DataSet dsResult = dbCon.ExecStoredProcedure("PRO_TAT_GetQualityDetailById", parameters);

                // NoData is decided from the first table alone. The second table can hold goods
                // rows even when Status is NoData.
                if (dsResult.Tables.Count == 0 || dsResult.Tables[0].Rows.Count == 0)
                {
                    // 没有取得有效数据
                    result.Status = ServiceResultStatus.NoData;
                    result.Message = Basics.BaseResources.Messages.MSG_CMN_I002;
                }
                else
                {
                    // 取得数据成功
                    result.Status = ServiceResultStatus.Success;
                }
                // The DataSet with both tables is returned on either status.
                result.Data = dsResult;
                return result;
            }
            catch (Exception ex)
            {
                // Failures propagate to the caller.
                throw ex;
            }
            finally
            {
                if (dbCon.ConnState == ConnectionState.Open)
                {
                    dbCon.Close();
                }
            }
        }
        #endregion

        #region 进度奖惩项目Logic

        /// <summary>
        /// Search for progress items through PRO_TAT_GetProgressData, with string-typed month
        /// bounds as in GetQuality.
        /// </summary>
        public static ServiceResultEntity GetProgress(ProgressEntity progres, SUserInfo userInfo)
        {
            IDBConnection dbCon = ClsDbFactory.CreateDBConnection(DataBaseType.Oracle, DataManager.ConnectionString);
            try
            {
                // Opened before the procedure call; an Open failure is rethrown from the catch
                // below.
                dbCon.Open();
                // Filters are the ID, name, remarks, salary type, audit status and four
                // month-bound strings, with AccountID from userInfo.
                OracleParameter[] parameters = new OracleParameter[] 
                {
                    new OracleParameter("in_progressId"           ,OracleDbType.Int32    , progres.ProgressID  		             ,ParameterDirection.Input),
                    new OracleParameter("in_progressName"         ,OracleDbType.NVarchar2     , progres.ProgressName    				 ,ParameterDirection.Input), 
                    new OracleParameter("in_remarks"              ,OracleDbType.NVarchar2     , progres.Remarks 						 ,ParameterDirection.Input),
                    new OracleParameter("in_salaryType"           ,OracleDbType.Int32    , progres.SalaryType  	                 ,ParameterDirection.Input), 
                    new OracleParameter("in_auditStatus"          ,OracleDbType.Int32    , progres.AuditStatus  	                 ,ParameterDirection.Input),
                    new OracleParameter("in_beginAccountMonthStart" ,OracleDbType.NVarchar2     , progres.BeginAccountMonthStart         ,ParameterDirection.Input),
                    new OracleParameter("in_beginAccountMonthEnd"   ,OracleDbType.NVarchar2     , progres.BeginAccountMonthEnd           ,ParameterDirection.Input),
                    new OracleParameter("in_endAccountMonthStart"   ,OracleDbType.NVarchar2     , progres.EndAccountMonthStart           ,ParameterDirection.Input),
                    new OracleParameter("in_endAccountMonthEnd"     ,OracleDbType.NVarchar2     , progres.EndAccountMonthEnd             ,ParameterDirection.Input),
                    new OracleParameter("In_AccountID"       	  ,OracleDbType.Int32    , userInfo.AccountID         	     ,ParameterDirection.Input), 
                    new OracleParameter("Out_Result"        		  ,OracleDbType.RefCursor , ParameterDirection.Output) 
                };

                // The procedure runs before any result object exists.
                DataSet dsResult = dbCon.ExecStoredProcedure("PRO_TAT_GetProgressData", parameters);

                // The result is created only after the procedure succeeded; because the catch
                // rethrows, there is no failure path that would need it.
                ServiceResultEntity result = new ServiceResultEntity();

                if (dsResult.Tables.Count == 0 || dsResult.Tables[0].Rows.Count == 0)
                {
                    // 没有取得有效数据
                    result.Status = ServiceResultStatus.NoData;
                    result.Message = Basics.BaseResources.Messages.MSG_CMN_I002;
                }
                else
                {
                    // 取得数据成功
                    result.Status = ServiceResultStatus.Success;
                }
                // The DataSet is assigned on both NoData and Success.
                result.Data = dsResult;
                return result;
            }
            catch (Exception ex)
            {
                // Rethrown; callers must handle exceptions themselves.
                throw ex;
            }
            finally
            {
                if (dbCon.ConnState == ConnectionState.Open)
                {
                    dbCon.Close();
                }
            }
        }

        /// <summary>
        /// 进度明细抽成项目根据id查询
        /// </summary>
        /// <param name="progressID">进度明细抽成项目01ID</param>
        public static ServiceResultEntity GetProgressDetailById(int progressID)
        {
            // Loads the detail rows of one progress item through PRO_TAT_GetProgressDetailById,
            // which has one output cursor.
            IDBConnection dbCon = ClsDbFactory.CreateDBConnection(DataBaseType.Oracle, DataManager.ConnectionString);
            try
            {
                dbCon.Open();
                // The only input is the progress ID, with no account filter.
                OracleParameter[] parameters = new OracleParameter[] 
                {
                    new OracleParameter("in_progressID"  ,OracleDbType.Int32    , progressID  		         ,ParameterDirection.Input),
                    new OracleParameter("Out_Result"        		 ,OracleDbType.RefCursor , ParameterDirection.Output) 
                };

                DataSet dsResult = dbCon.ExecStoredProcedure("PRO_TAT_GetProgressDetailById", parameters);

                ServiceResultEntity result = new ServiceResultEntity();

                // NoData when the cursor returns no rows.
                if (dsResult.Tables.Count == 0 || dsResult.Tables[0].Rows.Count == 0)
                {
                    // 没有取得有效数据
                    result.Status = ServiceResultStatus.NoData;
                    result.Message = Basics.BaseResources.Messages.MSG_CMN_I002;
                }
                else
                {
                    // 取得数据成功
                    result.Status = ServiceResultStatus.Success;
                }
                // Data is always set, so callers can read the empty table as well.
                result.Data = dsResult;
                return result;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                if (dbCon.ConnState == ConnectionState.Open)
                {
                    dbCon.Close();
                }
            }
        }
        #endregion

        #region 管理奖惩项目Logic

        /// <summary>
        /// Search for administration items; same flow as GetProgress, with an additional
        /// AdministrationType filter.
        /// </summary>
        public static ServiceResultEntity GetAdministration(AdministrationEntity administration, SUserInfo userInfo)
        {
            IDBConnection dbCon = ClsDbFactory.CreateDBConnection(DataBaseType.Oracle, DataManager.ConnectionString);
            try
            {
                dbCon.Open();
                // The out_result cursor here is lower-case, as are the other names. The
                // administration type sits between salary type and audit status in the list.
                OracleParameter[] parameters = new OracleParameter[] 
                {
                    new OracleParameter("in_administrationID"           ,OracleDbType.Int32    , administration.AdministrationID        ,ParameterDirection.Input),
                    new OracleParameter("in_administrationName"         ,OracleDbType.NVarchar2     , administration.AdministrationName    ,ParameterDirection.Input), 
                    new OracleParameter("in_remarks"                    ,OracleDbType.NVarchar2     , administration.Remarks               ,ParameterDirection.Input),
                    new OracleParameter("in_salaryType"                 ,OracleDbType.Int32    , administration.SalaryType              ,ParameterDirection.Input), 
                    new OracleParameter("in_administrationType"         ,OracleDbType.Int32    , administration.AdministrationType      ,ParameterDirection.Input), 
                    new OracleParameter("in_auditStatus"                ,OracleDbType.Int32    , administration.AuditStatus             ,ParameterDirection.Input),
                    new OracleParameter("in_beginAccountMonthStart"     ,OracleDbType.NVarchar2     , administration.BeginAccountMonthStart,ParameterDirection.Input),
                    new OracleParameter("in_beginAccountMonthEnd"       ,OracleDbType.NVarchar2     , administration.BeginAccountMonthEnd  ,ParameterDirection.Input),
                    new OracleParameter("in_endAccountMonthStart"       ,OracleDbType.NVarchar2     , administration.EndAccountMonthStart  ,ParameterDirection.Input),
                    new OracleParameter("in_endAccountMonthEnd"         ,OracleDbType.NVarchar2     , administration.EndAccountMonthEnd    ,ParameterDirection.Input),
                    new OracleParameter("in_accountID"                  ,OracleDbType.Int32    , userInfo.AccountID                     ,ParameterDirection.Input), 
                    new OracleParameter("out_result"                    ,OracleDbType.RefCursor , ParameterDirection.Output) 
                };

                // The rows come back through the out_result cursor.
                DataSet dsResult = dbCon.ExecStoredProcedure("PRO_TAT_GetAdministrationData", parameters);

                // Created after the call, as in GetProgress, since the catch rethrows.
                ServiceResultEntity result = new ServiceResultEntity();

                // An empty first table gives NoData with the common message.
                if (dsResult.Tables.Count == 0 || dsResult.Tables[0].Rows.Count == 0)
                {
                    // 没有取得有效数据
                    result.Status = ServiceResultStatus.NoData;
                    result.Message = Basics.BaseResources.Messages.MSG_CMN_I002;
                }
                else
                {
                    // 取得数据成功
                    result.Status = ServiceResultStatus.Success;
                }
                // Data is set whichever status was chosen.
                result.Data = dsResult;
                return result;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                if (dbCon.ConnState == ConnectionState.Open)
                {
                    dbCon.Close();
                }
            }
        }

        /// <summary>
        /// Loads the detail rows of one administration item through a single out_resultDetail
        /// cursor.
        /// </summary>
        public static ServiceResultEntity GetAdminDetailEntityById(int administrationID)
        {
            IDBConnection dbCon = ClsDbFactory.CreateDBConnection(DataBaseType.Oracle, DataManager.ConnectionString);
            try
            {
                dbCon.Open();
                // The item ID is the only filter.
                OracleParameter[] parameters = new OracleParameter[] 
                {
                    new OracleParameter("in_administrationID"    ,OracleDbType.Int32    , administrationID  		         ,ParameterDirection.Input),
                    new OracleParameter("out_resultDetail"       ,OracleDbType.RefCursor , ParameterDirection.Output) 
                };

                DataSet dsResult = dbCon.ExecStoredProcedure("PRO_TAT_GetAdminDetailById", parameters);

                ServiceResultEntity result = new ServiceResultEntity();

                // NoData is based on the one detail table.
                if (dsResult.Tables.Count == 0 || dsResult.Tables[0].Rows.Count == 0)
                {
                    // 没有取得有效数据
                    result.Status = ServiceResultStatus.NoData;
                    result.Message = Basics.BaseResources.Messages.MSG_CMN_I002;
                }
                else
                {
                    // 取得数据成功
                    result.Status = ServiceResultStatus.Success;
                }
                // The DataSet is returned on either status.
                result.Data = dsResult;
                return result;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                if (dbCon.ConnState == ConnectionState.Open)
                {
                    dbCon.Close();
                }
            }
        }
        #endregion

        #endregion

        #region 工资使用

        /// <summary>
        /// 获取所有正在使用工资策略
        /// </summary>
        /// <param name="SalaryTimeS">工资策略时间标记</param>
        /// <param name="userInfo">登录用户信息</param>
        /// <returns>DataSet</returns>
        public static DataSet GetAllUseStrategy(DateTime SalaryTimeS, SUserInfo userInfo)
        {
            // Returns, as a raw DataSet, the salary strategies in use at a given time for the
            // caller's account, spread over eight ref cursors. There is no emptiness check and no
            // status wrapper.
            IDBConnection dbCon = ClsDbFactory.CreateDBConnection(DataBaseType.Oracle, DataManager.ConnectionString);
            try
            {
                dbCon.Open();
                // .Date strips the time of day, so 15:30 on a given day and midnight of that day
                // send the same value. The eight output cursors cover basic salary, attendance,
                // two wages sets, defect fine, administration, progress and managers.
                OracleParameter[] parameters = new OracleParameter[] 
                {
                    new OracleParameter("In_SalaryTimeS"       ,OracleDbType.Date , SalaryTimeS.Date      ,ParameterDirection.Input) , 
                    new OracleParameter("In_AccountID"        ,OracleDbType.Int32  , userInfo.AccountID      ,ParameterDirection.Input) , 
                    new OracleParameter("Out_BasicSalary"      ,OracleDbType.RefCursor,                       ParameterDirection.Output) ,
                    new OracleParameter("Out_Attendance"       ,OracleDbType.RefCursor,                       ParameterDirection.Output) ,
                    new OracleParameter("Out_WagesS"           ,OracleDbType.RefCursor,                       ParameterDirection.Output) ,
                    new OracleParameter("Out_WagesE"           ,OracleDbType.RefCursor,                       ParameterDirection.Output) ,
                    new OracleParameter("Out_DefectFine"       ,OracleDbType.RefCursor,                       ParameterDirection.Output) ,
                    new OracleParameter("Out_Administration"   ,OracleDbType.RefCursor,                       ParameterDirection.Output) ,
                    new OracleParameter("Out_Progress"         ,OracleDbType.RefCursor,                       ParameterDirection.Output) ,
                    new OracleParameter("Out_Managers"         ,OracleDbType.RefCursor,                       ParameterDirection.Output) 
                };

                // The DataSet is returned as ExecStoredProcedure builds it from those cursors. A
                // caller reading tables by index depends on that mapping.
                return dbCon.ExecStoredProcedure("PRO_TAT_GetAllUseStrategy", parameters);
            }
            catch (Exception ex)
            {
                // Errors propagate to the caller instead of being turned into a status.
                throw ex;
            }
            finally
            {
                if (dbCon.ConnState == ConnectionState.Open)
                {
                    dbCon.Close();
                }
            }
        }

        #endregion

        #region 班组长租赁Logic

        /// <summary>
        /// 获取班组长工资项目Logic
        /// </summary>
        /// <param name="msEntity">班组长工资项目实体类</param>
        /// <param name="userInfo">登录用户信息</param>
        /// <returns>ServiceResultEntity实体类</returns>
        public static ServiceResultEntity GetManagerSalary(ManagerSalaryEntity msEntity, SUserInfo userInfo)
        {
            // Search for team-leader salary items through PRO_PM_GetManagerSalary, using the same
            // pattern as the PRO_PM searches, without a SalaryType filter.
            ServiceResultEntity result = new ServiceResultEntity();

            IDBConnection dbCon = ClsDbFactory.CreateDBConnection(DataBaseType.Oracle, DataManager.ConnectionString);
            try
            {
                dbCon.Open();
                // Filters are the ID, name, two month ranges, remarks and audit status, plus the
                // logged-in user's AccountID.
                OracleParameter[] parameters = new OracleParameter[] 
                {
                    new OracleParameter("In_ManagerSalaryID"        ,OracleDbType.Int32  , msEntity.ManagerSalaryID         ,ParameterDirection.Input), 
                    new OracleParameter("In_AccountID"            ,OracleDbType.Int32  , userInfo.AccountID            ,ParameterDirection.Input), 
                    new OracleParameter("In_ManagerSalaryName"      ,OracleDbType.Varchar2  , msEntity.ManagerSalaryName      ,ParameterDirection.Input), 
                    new OracleParameter("In_BeginAccountMonthS"   ,OracleDbType.Date   , msEntity.BeginAccountMonth    ,ParameterDirection.Input),
                    new OracleParameter("In_BeginAccountMonthE"   ,OracleDbType.Date   , msEntity.BeginAccountMonthEnd ,ParameterDirection.Input),
                    new OracleParameter("In_EndAccountMonthS"     ,OracleDbType.Date   , msEntity.EndAccountMonth      ,ParameterDirection.Input),
                    new OracleParameter("In_EndAccountMonthE"     ,OracleDbType.Date   , msEntity.EndAccountMonthEnd   ,ParameterDirection.Input),
                    new OracleParameter("In_Remarks"              ,OracleDbType.Varchar2  , msEntity.Remarks              ,ParameterDirection.Input), 
                    new OracleParameter("In_AuditStatus"          ,OracleDbType.Int32  , msEntity.AuditStatus          ,ParameterDirection.Input), 
                    new OracleParameter("Out_Result"              ,OracleDbType.RefCursor,                              ParameterDirection.Output) 
                };

                // The procedure's cursor becomes the first table.
                DataSet dsResult = dbCon.ExecStoredProcedure("PRO_PM_GetManagerSalary", parameters);

                // NoData when the table is absent or empty.
                if (dsResult.Tables.Count == 0 || dsResult.Tables[0].Rows.Count == 0)
                {
                    // 没有取得有效数据
                    result.Status = ServiceResultStatus.NoData;
                    result.Message = Basics.BaseResources.Messages.MSG_CMN_I002;
                }
                else
                {
                    // 取得数据成功
                    result.Status = ServiceResultStatus.Success;
                    // Data is filled only when rows exist.
                    result.Data = dsResult;
                }
                return result;
            }
            catch (Exception ex)
            {
                // The exception is kept in the result and returned.
                result.Status = ServiceResultStatus.Exception;
                result.Exception = ex;
                return result;
            }
            finally
            {
                if (dbCon.ConnState == ConnectionState.Open)
                {
                    dbCon.Close();
                }
            }
        }

        /// <summary>
        /// 根据班组长工资项目ID获取班组长
        /// </summary>
        /// <param name="ManagerSalaryID">班组长工资项目ID</param>
        public static ServiceResultEntity GetManagersById(int ManagerSalaryID)
        {
            // Lists the team leaders of one manager-salary item, each with salary type, salary
            // percent, staff code, name, organization and post.
            ServiceResultEntity result = new ServiceResultEntity();
            IDBConnection dbCon = ClsDbFactory.CreateDBConnection(DataBaseType.Oracle, DataManager.ConnectionString);
            DataSet ds = new DataSet();
            try
            {
                StringBuilder querySelect = new StringBuilder();
                // The joins go from the manager column to staff, then to the staff's organization
                // and post. A manager is left out if any of those rows is missing. Only ValueFlag
                // = 1 managers appear, and there is no account filter.
                querySelect.Append(@"Select m.managersid,m.SalaryType,m.SalaryPercent,s.staffid,s.staffcode,s.staffname,o.organizationname,p.postname 
                                from TP_TAT_Managers m
                                Inner join TP_HR_STAFF s
                                on m.manager = s.staffid
                                Inner join TP_MST_Organization o
                                on s.organizationid = o.organizationid
                                Inner join TP_MST_Post p
                                on s.post = p.postid
                                where m.Managersalaryid = :MID and m.valueflag = 1");
                // One bind value, the manager-salary ID.
                OracleParameter[] parameters = new OracleParameter[] 
                {
                    new OracleParameter(":MID"       ,OracleDbType.Int32  , ManagerSalaryID     ,ParameterDirection.Input) 
                    
                };
                DataTable dt = dbCon.GetSqlResultToDt(querySelect.ToString(), parameters);

                ds.Tables.Add(dt);

                // Success even if the item has no active managers.
                result.Status = ServiceResultStatus.Success;
                result.Data = ds;
                return result;
            }
            catch (Exception ex)
            {
                result.Status = ServiceResultStatus.Exception;
                result.Exception = ex;
                return result;
            }
            finally
            {
                if (dbCon.ConnState == ConnectionState.Open)
                {
                    dbCon.Close();
                }
            }
        }

        /// <summary>
        /// Lists the members under one managers row. The ManagersID argument matches the managersid
        /// column returned by GetManagersById.
        /// </summary>
        public static ServiceResultEntity GetMembers(int ManagersID)
        {
            ServiceResultEntity result = new ServiceResultEntity();
            IDBConnection dbCon = ClsDbFactory.CreateDBConnection(DataBaseType.Oracle, DataManager.ConnectionString);
            DataSet ds = new DataSet();
            try
            {
                StringBuilder querySelect = new StringBuilder();
                // Members are joined to staff, organization and post as the managers are, so a
                // member without any of those rows is left out. Only ValueFlag = 1 members are
                // returned.
                querySelect.Append(@"Select m.ManagersID,s.staffid,s.staffcode,s.staffname,o.organizationname,p.postname 
                                from TP_TAT_Members m
                                Inner join TP_HR_STAFF s
                                on m.Member = s.staffid
                                Inner join TP_MST_Organization o
                                on s.organizationid = o.organizationid
                                Inner join TP_MST_Post p
                                on s.post = p.postid
                                where m.ManagersID = :MID and m.valueflag = 1");
                // The single bind value reuses the :MID name, here carrying a managers row ID.
                OracleParameter[] parameters = new OracleParameter[] 
                {
                    new OracleParameter(":MID"       ,OracleDbType.Int32  , ManagersID     ,ParameterDirection.Input) 
                    
                };
                DataTable dt = dbCon.GetSqlResultToDt(querySelect.ToString(), parameters);

                ds.Tables.Add(dt);

                // An empty table, still with Success, means no active members.
                result.Status = ServiceResultStatus.Success;
                result.Data = ds;
                return result;
            }
            catch (Exception ex)
            {
                result.Status = ServiceResultStatus.Exception;
                result.Exception = ex;
                return result;
            }
            finally
            {
                if (dbCon.ConnState == ConnectionState.Open)
                {
                    dbCon.Close();
                }
            }
        }

        #endregion
    }
}
