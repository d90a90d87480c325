/*
 * Writes approvals of attendance assessment strategies to Oracle, along with the create, edit,
 * approve and stop steps for quality assessment strategies. Each public write method opens its own
 * transaction from the connection factory and runs parameterised statements. It then commits or
 * rolls back, disconnects, and reports the outcome through a ServiceResultEntity instead of
 * throwing. Approval first runs a validation routine inside the same transaction, turning a
 * non-zero code into a Warning, then records the auditor and the settlement date from
 * GetAccountDate. Updates match the row's OPTimeStamp, so a stale client copy changes nothing and
 * is reported as a concurrency error.
 */
using System;
using System.Linq;
using System.Text;
using Oracle.DataAccess.Client;
using Brisalin.LANLEVO.PRD.Basics.DataAccess;
using Brisalin.LANLEVO.PRD.Basics.BaseResources;
using System.Data;
using Brisalin.LANLEVO.PRD.Service.DataModels;
using Brisalin.LANLEVO.PRD.WCF.DataModels;
using Brisalin.LANLEVO.PRD.Service.CommonModuleLogic;
using Constant = Brisalin.LANLEVO.PRD.Basics.BaseResources.Constant;

namespace Brisalin.LANLEVO.PRD.Service.TATModuleLogic
{
    public partial class TATModuleLogicDAL
    {
        #region 审批 出勤考核策略
        /// <summary>
        /// 审批出勤考核策略
        /// </summary>
        /// <param name="dfEntity"></param>
        /// <returns></returns>
        public static ServiceResultEntity AuditAttendance(AttendanceEntity dfEntity, SUserInfo userInfo)
        {
            // Row count of the master update; zero selects the rollback branch and nonzero selects
            // commit.
            int intResultNum = 0;
            // Holds the validation code: 0 means the approval may proceed, and -999 or -998 are
            // the refusals mapped to messages below.
            int otherResult = 0;
            // Created before the try block so the catch can check its connection state and roll
            // back whatever this method started.
            IDBTransaction trConn = ClsDbFactory.CreateDBTransaction(DataBaseType.Oracle, DataManager.ConnectionString);
            ServiceResultEntity rstEntity = new ServiceResultEntity();

            // Every path out of this block returns a result entity; exceptions are caught and
            // stored rather than passed to the caller.
            try
            {
                //打开事务连接
                trConn.Connect();
                //仅审批时进行判断
                if (dfEntity.AuditStatus == Convert.ToInt32(Constant.AuditStatus.Approved))
                {
                    //先判断输入的出勤考核策略是否符合条件
                    otherResult = ValidationAttendance(trConn, dfEntity, userInfo);
                    // A non-zero result is a business refusal, not a failure. The caller gets
                    // Warning plus the raw code in OtherStatus, so it can tell -999
                    // from -998 without parsing the message.
                    if (otherResult != 0)
                    {
                        // Validation may already have run queries on this transaction, so it is
                        // rolled back and the connection released before the early return; nothing
                        // has been written yet.
                        trConn.Rollback();
                        trConn.Disconnect();

                        //返回判断结果
                        rstEntity.Status = Constant.ServiceResultStatus.Warning;
                        // A non-zero code other than -999 or -998 still returns Warning with the
                        // code here, but leaves Message unset.
                        rstEntity.OtherStatus = otherResult;
                        //业务判断不成立时设置错误信息
                        if (otherResult == -999)
                        {
                            rstEntity.Message = "策略开始月不能小于系统结算月!";
                        }
                        else if (otherResult == -998)
                        {
                            rstEntity.Message = "已存在相同开始日期的该类型策略!";
                        }
                        return rstEntity;
                    }
                }
                //获取系统结算月
                DateTime systemDate = CommonModuleLogic.CommonModuleLogic.GetAccountDate(trConn, userInfo);

                //修改出勤考核策略主表
                //Sql
                StringBuilder strMasterSql = new StringBuilder();
                // Matching on both ID and OPTimeStamp means the update only lands if the client's
                // copy still carries the row's current timestamp. AuditlDate is the column name as
                // the table uses it.
                strMasterSql.Append(@"Update TP_TAT_Attendance
                               Set AuditStatus=:AuditStatus,
                                   Auditor=:Auditor,
                                   AuditlDate=:AuditlDate
                             Where AttendanceID=:AttendanceID
                               And OPTimeStamp=:OPTimeStamp");
                //参数
                OracleParameter[] masterParameters = new OracleParameter[]        
                {
                    new OracleParameter(":AuditStatus", OracleDbType.Int32, dfEntity.AuditStatus, ParameterDirection.Input),
                    new OracleParameter(":Auditor", OracleDbType.Int32, userInfo.UserID, ParameterDirection.Input),
                    new OracleParameter(":AuditlDate", OracleDbType.Date, systemDate, ParameterDirection.Input),
                    new OracleParameter(":AttendanceID",OracleDbType.Int32,dfEntity.AttendanceID,ParameterDirection.Input), 
                    new OracleParameter(":OPTimeStamp", OracleDbType.TimeStamp, dfEntity.OPTimeStamp, ParameterDirection.Input)
                    
                };

                // ExecuteNonQuery returns the affected row count; with the ID in the WHERE clause
                // the expected values are 0 or 1.
                intResultNum = trConn.ExecuteNonQuery(strMasterSql.ToString(), masterParameters);
                // Zero rows updated means a concurrent change or a missing ID. This is reported as
                // ConcurrencyError, so the client reloads instead of retrying blindly.
                if (intResultNum == 0)
                {
                    //失败 回滚
                    trConn.Rollback();
                    //关闭事务连接
                    trConn.Disconnect();

                    //返回结果
                    rstEntity.Status = Constant.ServiceResultStatus.ConcurrencyError;
                    // The common warning template is filled with the subject name and the action
                    // name, in that order.
                    rstEntity.Message = string.Format(Messages.MSG_CMN_W001, "出勤考核", "审批");
                }
                else
                {
                    //成功 提交
                    trConn.Commit();
                    //关闭事务连接
                    trConn.Disconnect();

                    //返回结果
                    rstEntity.Status = Constant.ServiceResultStatus.Success;
                    // The same two arguments fill the common success template, so warning and
                    // success messages name the same subject and action.
                    rstEntity.Message = string.Format(Messages.MSG_CMN_I001, "出勤考核", "审批");
                }

                // The transaction has already been committed or rolled back and disconnected on
                // both branches above, so only the result is left to return.
                return rstEntity;
            }
            catch (Exception e)
            {
                //事务处于活动状态则Rollback
                if (trConn.ConnState == ConnectionState.Open)
                {
                    //回滚
                    trConn.Rollback();
                    //关闭事务连接
                    trConn.Disconnect();
                }
                //返回结果
                rstEntity.Exception = e;
                // On an exception Message stays empty and the details live in Exception, so
                // callers have to branch on Status before showing a message.
                rstEntity.Status = Constant.ServiceResultStatus.Exception;
                return rstEntity;
            }

        }
        #endregion
        #region 新建、修改、审批、停用 质量考核策略
        /// <summary>
        /// 新建质量考核策略
        /// </summary>
        /// <param name="dfEntity"></param>
        /// <returns></returns>
        public static ServiceResultEntity AddQuality(QualityEntity dfEntity, SUserInfo userInfo)
        {
            // Master insert row count; it alone decides whether the new strategy commits.
            int intResultNum = 0;
            // Receives the detail copy counts when copying; nothing later in the method reads it.
            int otherResult = 0;
            IDBTransaction trConn = ClsDbFactory.CreateDBTransaction(DataBaseType.Oracle, DataManager.ConnectionString);
            ServiceResultEntity rstEntity = new ServiceResultEntity();

            try
            {
                //打开事务连接
                trConn.Connect();

                //获取序列
                int qualityID = Convert.ToInt32(trConn.GetSqlResultToStr("select SEQ_TAT_QUALITY_QUALITYID.NEXTVAL from dual", null));

                //新建质量考核策略主表
                //Sql
                StringBuilder strMasterSql = new StringBuilder();
                // The master row takes AuditStatus, name, salary type, start month and remarks
                // from the entity. AccountID and both user columns come from the session user, not
                // from the entity.
                strMasterSql.Append(@"Insert into TP_TAT_Quality
                               (QualityID,QualityName,SalaryType,
                               BeginAccountMonth,Remarks,
                               AuditStatus,AccountID,
                               CreateUserID,UpdateUserID)
                               Values
                               (:QualityID,:QualityName,:SalaryType,
                               :BeginAccountMonth,:Remarks,
                               :AuditStatus,:AccountID,
                               :CreateUserID,:UpdateUserID)");
                //参数
                OracleParameter[] masterParameters = new OracleParameter[]        
                {                 
                    new OracleParameter(":QualityID",OracleDbType.Int32,qualityID,ParameterDirection.Input),
                    new OracleParameter(":QualityName",OracleDbType.NVarchar2,dfEntity.QualityName,ParameterDirection.Input), 
                    new OracleParameter(":SalaryType", OracleDbType.Int32, dfEntity.SalaryType, ParameterDirection.Input),
                    new OracleParameter(":BeginAccountMonth",OracleDbType.Date,dfEntity.BeginAccountMonthStart, ParameterDirection.Input),
                    new OracleParameter(":Remarks", OracleDbType.NVarchar2, dfEntity.Remarks, ParameterDirection.Input),
                    new OracleParameter(":AuditStatus", OracleDbType.Int32, dfEntity.AuditStatus, ParameterDirection.Input),
                    new OracleParameter(":AccountID", OracleDbType.Int32, userInfo.AccountID, ParameterDirection.Input),
                    new OracleParameter(":CreateUserID",OracleDbType.Int32, userInfo.UserID, ParameterDirection.Input),
                    new OracleParameter(":UpdateUserID",OracleDbType.Int32, userInfo.UserID, ParameterDirection.Input),
                };
                // The result is checked only after the optional copy steps, so those steps run
                // inside the same uncommitted transaction and roll back with the master if it
                // fails.
                intResultNum = trConn.ExecuteNonQuery(strMasterSql.ToString(), masterParameters);
                //新建质量考核策略详细表
                //Sql
                if (dfEntity.CopyId != 0)
                {
                    // A non-zero CopyId creates the strategy as a copy of an existing one; its
                    // detail rows are duplicated on the server by INSERT ... SELECT, with no rows
                    // passing through this process.
                    strMasterSql.Clear();
                    // Copied rows keep the source's JobsID, BaseAmount, IsEnd and AccountID; only
                    // QualityID and the two user columns are replaced. A source with no detail
                    // rows inserts nothing, and no error is raised.
                    strMasterSql.Append(@"Insert into TP_TAT_QualityDetail
                               (QualityID,JobsID,BaseAmount,IsEnd,AccountID,CreateUserID,UpdateUserID)
                               Select :QualityID,JobsID,BaseAmount,IsEnd,AccountID,:CreateUserID,:UpdateUserID
                               From TP_TAT_QualityDetail Where QualityID = :CopyQualityID");
                    //参数
                    OracleParameter[] detailParameters = new OracleParameter[]               
                    {
                        new OracleParameter(":QualityID", OracleDbType.Int32, qualityID, ParameterDirection.Input),
                        new OracleParameter(":CreateUserID",OracleDbType.Int32, userInfo.UserID, ParameterDirection.Input),
                        new OracleParameter(":UpdateUserID",OracleDbType.Int32, userInfo.UserID, ParameterDirection.Input),
                        new OracleParameter(":CopyQualityID", OracleDbType.Int32, dfEntity.CopyId, ParameterDirection.Input)
                    };
                    // The copied row count goes into otherResult and is not checked, so copying
                    // from a strategy with zero detail rows still commits the new master.
                    otherResult = trConn.ExecuteNonQuery(strMasterSql.ToString(), detailParameters);
                    //新建质量考核策略工种别详细表
                    //Sql
                    strMasterSql.Clear();
                    // Same pattern for the second detail table: rows are keyed by JobsID and
                    // GoodsID, and the compliance and increment columns are carried over unchanged
                    // from the source strategy.
                    strMasterSql.Append(@"Insert into TP_TAT_QualityGoodsDetail
                               (QualityID,JobsID,GoodsID,ComplianceRate,IncrementSeed,IncrementAmount,
                                            AccountID,CreateUserID,UpdateUserID)
                               Select :QualityID,JobsID,GoodsID,ComplianceRate,IncrementSeed,IncrementAmount,
                                            AccountID,:CreateUserID,:UpdateUserID
                               From TP_TAT_QualityGoodsDetail Where QualityID = :CopyQualityID");
                    //参数
                    OracleParameter[] goodsDetailParameters = new OracleParameter[]               
                    {
                        new OracleParameter(":QualityID", OracleDbType.Int32, qualityID, ParameterDirection.Input),
                        new OracleParameter(":CreateUserID",OracleDbType.Int32, userInfo.UserID, ParameterDirection.Input),
                        new OracleParameter(":UpdateUserID",OracleDbType.Int32, userInfo.UserID, ParameterDirection.Input),
                        new OracleParameter(":CopyQualityID", OracleDbType.Int32, dfEntity.CopyId, ParameterDirection.Input)
                    };
                    // Both copies use the same source ID, so together the two tables produce a
                    // full duplicate of the source's detail set under the new QualityID.
                    otherResult = trConn.ExecuteNonQuery(strMasterSql.ToString(), goodsDetailParameters);
                }
                // NoData rather than ConcurrencyError, since an insert has no timestamp to
                // conflict on.
                if (intResultNum == 0)
                {
                    //失败 回滚
                    trConn.Rollback();
                    //关闭事务连接
                    trConn.Disconnect();

                    //返回结果
                    rstEntity.Status = Constant.ServiceResultStatus.NoData;
                    // A zero-row insert rolls back everything, including any copied detail rows,
                    // because all statements share the one transaction.
                    rstEntity.Message = string.Format(Messages.MSG_CMN_W001, "质量考核策略", "新建");
                }
                else
                {
                    //成功 提交
                    trConn.Commit();
                    //关闭事务连接
                    trConn.Disconnect();

                    //返回结果
                    rstEntity.Status = Constant.ServiceResultStatus.Success;
                    // After commit the new strategy exists with the sequence ID; that ID is not
                    // put into the result entity by this method.
                    rstEntity.Message = string.Format(Messages.MSG_CMN_I001, "质量考核策略", "新建");
                }

                return rstEntity;
            }
            catch (Exception e)
            {
                //事务处于活动状态则Rollback
                if (trConn.ConnState == ConnectionState.Open)
                {
                    //回滚
                    trConn.Rollback();
                    //关闭事务连接
                    trConn.Disconnect();
                }
                //返回结果
                rstEntity.Exception = e;
                // The catch rolls back only when the connection reports Open; if Connect itself
                // failed there is nothing to undo and only the exception is recorded.
                rstEntity.Status = Constant.ServiceResultStatus.Exception;
                return rstEntity;
            }


        }
        /// <summary>
        /// 修改质量考核策略
        /// </summary>
        /// <param name="dfEntity"></param>
        /// <returns></returns>
        public static ServiceResultEntity UpdateQuality(QualityEntity dfEntity, SUserInfo userInfo)
        {
            // Master update row count; zero means stale timestamp or missing row, and nonzero
            // means the edit commits.
            int intResultNum = 0;
            IDBTransaction trConn = ClsDbFactory.CreateDBTransaction(DataBaseType.Oracle, DataManager.ConnectionString);
            ServiceResultEntity rstEntity = new ServiceResultEntity();

            // Unlike approval, no validation runs here, so the start-month and duplicate checks
            // only take effect when the strategy is approved.
            try
            {
                //打开事务连接
                trConn.Connect();
                //修改质量考核策略主表
                //Sql
                StringBuilder strMasterSql = new StringBuilder();
                // Only the descriptive fields and the updater change. AuditStatus, auditor data
                // and both detail tables are left as they are.
                strMasterSql.Append(@"Update TP_TAT_Quality
                               Set QualityName=:QualityName,
                                   SalaryType=:SalaryType,
                                   BeginAccountMonth=:BeginAccountMonth,
                                   Remarks=:Remarks,
                                   UpdateUserID=:UpdateUserID
                             Where QualityID=:QualityID
                               And OPTimeStamp=:OPTimeStamp");
                //参数
                OracleParameter[] masterParameters = new OracleParameter[]        
                {
                    new OracleParameter(":QualityName",OracleDbType.NVarchar2,dfEntity.QualityName,ParameterDirection.Input), 
                    new OracleParameter(":SalaryType", OracleDbType.Int32, dfEntity.SalaryType, ParameterDirection.Input),
                    new OracleParameter(":Remarks", OracleDbType.NVarchar2, dfEntity.Remarks, ParameterDirection.Input),
                    new OracleParameter(":BeginAccountMonth",OracleDbType.Date,dfEntity.BeginAccountMonthStart, ParameterDirection.Input),
                    new OracleParameter(":UpdateUserID",OracleDbType.Int32, userInfo.UserID, ParameterDirection.Input),
                    new OracleParameter(":QualityID",OracleDbType.Int32,dfEntity.QualityID,ParameterDirection.Input), 
                    new OracleParameter(":OPTimeStamp", OracleDbType.TimeStamp, dfEntity.OPTimeStamp, ParameterDirection.Input)
                };

                // The ID and OPTimeStamp in the WHERE clause make this a single-row optimistic
                // update; ExecuteNonQuery reports how many rows matched.
                intResultNum = trConn.ExecuteNonQuery(strMasterSql.ToString(), masterParameters);

                // No matching row means the timestamp is stale or the ID is gone. Either way the
                // edit is refused with ConcurrencyError.
                if (intResultNum == 0)
                {
                    //失败 回滚
                    trConn.Rollback();
                    //关闭事务连接
                    trConn.Disconnect();

                    //返回结果
                    rstEntity.Status = Constant.ServiceResultStatus.ConcurrencyError;
                    // The subject text differs from the create and approve messages, but the same
                    // common templates are used.
                    rstEntity.Message = string.Format(Messages.MSG_CMN_W001, "质量考核信息", "修改");
                }
                else
                {
                    //成功 提交
                    trConn.Commit();
                    //关闭事务连接
                    trConn.Disconnect();

                    //返回结果
                    rstEntity.Status = Constant.ServiceResultStatus.Success;
                    // Success is reported only after commit, so a caller seeing Success can reload
                    // and get the edited row.
                    rstEntity.Message = string.Format(Messages.MSG_CMN_I001, "质量考核信息", "修改");
                }

                return rstEntity;
            }
            catch (Exception e)
            {
                //事务处于活动状态则Rollback
                if (trConn.ConnState == ConnectionState.Open)
                {
                    //回滚
                    trConn.Rollback();
                    //关闭事务连接
                    trConn.Disconnect();
                }
                //返回结果
                rstEntity.Exception = e;
                // Exception details stay in the result; Message is not set on this path.
                rstEntity.Status = Constant.ServiceResultStatus.Exception;
                return rstEntity;
            }


        }
        /// <summary>
        /// 判断录入的质量考核策略是否符合业务要求
        /// </summary>
        /// <param name="trConn"></param>
        /// <param name="dfEntity"></param>
        /// <returns></returns>
        public static int ValidationQuality(IDBTransaction trConn, QualityEntity dfEntity, SUserInfo userInfo)
        {
            // Runs on the caller's open transaction and neither commits nor disconnects; the
            // caller owns cleanup. The result is 0 when the approval may proceed, -999 or -998
            // when it is refused.
            try
            {
                StringBuilder strSqlBuilder = new StringBuilder();
                // Any SystemDateType 5 row whose DateValue is on or after the strategy's start
                // month refuses it. For example, with a stored DateValue at the start of a month,
                // a strategy starting that same month matches (equal counts) and is refused; one
                // starting the following month finds no row and passes.
                strSqlBuilder.Append(@"Select * from TP_MST_SystemDate
                           Where SystemDateType = 5
                           and  DateValue >= :BeginAccountMonth");
                OracleParameter[] qualityParameters = new OracleParameter[]               
                {
                    new OracleParameter(":BeginAccountMonth",OracleDbType.Date,dfEntity.BeginAccountMonthStart, ParameterDirection.Input)                        
                };
                // Only the row count is used; the selected columns are never read.
                DataTable dtResult = trConn.GetSqlResultToDt(strSqlBuilder.ToString(), qualityParameters);
                //小于等于 系统结算月时
                if (dtResult.Rows.Count != 0)
                {
                    // This check runs first, so a strategy failing both rules reports -999.
                    return -999;
                }
                strSqlBuilder.Clear();
                // Looks for another strategy on the same account with the same salary type and
                // start month that has AuditStatus 1 and ValueFlag 1. Stopped strategies
                // (ValueFlag 0) are not counted.
                strSqlBuilder.Append(@"Select * from TP_TAT_Quality
                           Where SalaryType = :SalaryType
                           and BeginAccountMonth = :BeginAccountMonth
                           and AccountID=:AccountID
                           and AuditStatus = 1
                           and ValueFlag = 1");
                OracleParameter[] qualityParameters1 = new OracleParameter[]        
                {
                    new OracleParameter(":SalaryType", OracleDbType.Int32, dfEntity.SalaryType, ParameterDirection.Input),
                    new OracleParameter(":BeginAccountMonth",OracleDbType.Date,dfEntity.BeginAccountMonthStart, ParameterDirection.Input),
                    new OracleParameter(":AccountID",OracleDbType.Int32,userInfo.AccountID, ParameterDirection.Input)                        
                };
                // The same start-month value is bound here as in the first query, so both checks
                // judge the strategy by the same month.
                dtResult = trConn.GetSqlResultToDt(strSqlBuilder.ToString(), qualityParameters1);
                //相同开始时间的该类型策略存在
                if (dtResult.Rows.Count != 0)
                {
                    // -998 tells the caller a matching strategy already exists; the caller shows
                    // this as a Warning, not a failure.
                    return -998;
                }
                //满足条件 返回0
                return 0;
            }
            catch (Exception e)
            {
                //异常交给上层处理
                throw e;
            }
        } 
        /// <summary>
        /// 审批质量考核策略
        /// </summary>
        /// <param name="dfEntity"></param>
        /// <returns></returns>
        public static ServiceResultEntity AuditQuality(QualityEntity dfEntity, SUserInfo userInfo)
        {
            // Master update row count used to pick commit or rollback after approval.
            int intResultNum = 0;
            // Validation code from ValidationQuality; non-zero stops the approval before any
            // write.
            int otherResult = 0;
            // Built before the try block, as in the other methods, so the catch can roll back on
            // failure.
            IDBTransaction trConn = ClsDbFactory.CreateDBTransaction(DataBaseType.Oracle, DataManager.ConnectionString);
            ServiceResultEntity rstEntity = new ServiceResultEntity();

            // Follows the attendance approval step for step, with the quality tables and
            // ValidationQuality in place of the attendance ones.
            try
            {
                //打开事务连接
                trConn.Connect();

                // Same rule as attendance: the checks gate only a move to Approved.
                if (dfEntity.AuditStatus == Convert.ToInt32(Constant.AuditStatus.Approved))
                {
                    //先判断输入的质量考核策略是否符合条件
                    otherResult = ValidationQuality(trConn, dfEntity, userInfo);
                    // Any non-zero code means no update is issued; -999 and -998 get messages, and
                    // other codes return Warning with no message.
                    if (otherResult != 0)
                    {
                        // Rolls back the read-only validation work and frees the connection before
                        // returning the warning.
                        trConn.Rollback();
                        trConn.Disconnect();

                        //返回判断结果
                        rstEntity.Status = Constant.ServiceResultStatus.Warning;
                        rstEntity.OtherStatus = otherResult;
                        //业务判断不成立时设置错误信息
                        if (otherResult == -999)
                        {
                            rstEntity.Message = "策略开始月不能小于系统结算月!";
                        }
                        else if (otherResult == -998)
                        {
                            rstEntity.Message = "已存在相同开始日期的该类型策略!";
                        }
                        return rstEntity;
                    }
                }
                //获取系统结算月
                DateTime systemDate = CommonModuleLogic.CommonModuleLogic.GetAccountDate(trConn, userInfo);
                //修改质量考核策略主表
                //Sql
                StringBuilder strMasterSql = new StringBuilder();
                // Records who approved and the settlement date, guarded by OPTimeStamp so an
                // approval based on a stale copy is refused.
                strMasterSql.Append(@"Update TP_TAT_Quality
                               Set AuditStatus=:AuditStatus,
                                   Auditor=:Auditor,
                                   AuditlDate=:AuditlDate
                             Where QualityID=:QualityID
                               And OPTimeStamp=:OPTimeStamp");
                //参数
                OracleParameter[] masterParameters = new OracleParameter[]        
                {
                    new OracleParameter(":AuditStatus", OracleDbType.Int32, dfEntity.AuditStatus, ParameterDirection.Input),
                    new OracleParameter(":Auditor", OracleDbType.Int32, userInfo.UserID, ParameterDirection.Input),
                    new OracleParameter(":AuditlDate", OracleDbType.Date, systemDate, ParameterDirection.Input),
                    new OracleParameter(":QualityID",OracleDbType.Int32,dfEntity.QualityID,ParameterDirection.Input), 
                    new OracleParameter(":OPTimeStamp", OracleDbType.TimeStamp, dfEntity.OPTimeStamp, ParameterDirection.Input)
                };

                // The result is the count of matched rows, at most one since the ID is in the
                // WHERE clause.
                intResultNum = trConn.ExecuteNonQuery(strMasterSql.ToString(), masterParameters);
                // Zero here means the row changed or vanished after the client loaded it, reported
                // as ConcurrencyError as in attendance approval.
                if (intResultNum == 0)
                {
                    //失败 回滚
                    trConn.Rollback();
                    //关闭事务连接
                    trConn.Disconnect();

                    //返回结果
                    rstEntity.Status = Constant.ServiceResultStatus.ConcurrencyError;
                    // Warning template filled with the subject and the approve action.
                    rstEntity.Message = string.Format(Messages.MSG_CMN_W001, "质量考核策略", "审批");
                }
                else
                {
                    //成功 提交
                    trConn.Commit();
                    //关闭事务连接
                    trConn.Disconnect();

                    //返回结果
                    rstEntity.Status = Constant.ServiceResultStatus.Success;
                    // Success is set only after commit, once the auditor and date are stored.
                    rstEntity.Message = string.Format(Messages.MSG_CMN_I001, "质量考核策略", "审批");
                }

                // Both branches have already disconnected, so nothing is left open when the result
                // returns.
                return rstEntity;
            }
            catch (Exception e)
            {
                //事务处于活动状态则Rollback
                if (trConn.ConnState == ConnectionState.Open)
                {
                    //回滚
                    trConn.Rollback();
                    //关闭事务连接
                    trConn.Disconnect();
                }
                //返回结果
                rstEntity.Exception = e;
                // Exception details are kept in the result; the caller sees Status Exception with
                // no Message.
                rstEntity.Status = Constant.ServiceResultStatus.Exception;
                return rstEntity;
            }

        }
        /// <summary>
        /// 停用质量考核策略
        /// </summary>
        /// <param name="dfEntity"></param>
        /// <returns></returns>
        public static ServiceResultEntity StopQuality(QualityEntity dfEntity, SUserInfo userInfo)
        {
            // Holds the master row count for the stop check; the detail delete counts are added to
            // it afterwards.
            int intResultNum = 0;
            IDBTransaction trConn = ClsDbFactory.CreateDBTransaction(DataBaseType.Oracle, DataManager.ConnectionString);
            ServiceResultEntity rstEntity = new ServiceResultEntity();

            // The flag change and both detail deletes share this one transaction, so they commit
            // or roll back together.
            try
            {
                //打开事务连接
                trConn.Connect();
                //获取系统结算月
                DateTime systemDate = CommonModuleLogic.CommonModuleLogic.GetAccountDate(trConn, userInfo);
                //Sql
                StringBuilder strMasterSql = new StringBuilder();
                // Stopping keeps the master row and only sets ValueFlag to 0. Because
                // ValidationQuality counts only ValueFlag 1 rows, a stopped strategy no longer
                // blocks approval of another with the same type and start month.
                strMasterSql.Append(@"Update TP_TAT_Quality
                               Set ValueFlag = 0
                             Where QualityID=:QualityID
                               And OPTimeStamp=:OPTimeStamp");
                //参数
                OracleParameter[] masterParameters = new OracleParameter[]        
                {
                    new OracleParameter(":QualityID",OracleDbType.Int32,dfEntity.QualityID,ParameterDirection.Input), 
                    new OracleParameter(":OPTimeStamp", OracleDbType.TimeStamp, dfEntity.OPTimeStamp, ParameterDirection.Input)
                    
                };

                // The OPTimeStamp match means a stop based on a stale copy updates nothing.
                intResultNum = trConn.ExecuteNonQuery(strMasterSql.ToString(), masterParameters);
                // A zero count is the only case that leaves the details in place; the deletes
                // below run only after the flag change succeeds.
                if (intResultNum == 0)
                {
                    //失败 回滚
                    trConn.Rollback();
                    //关闭事务连接
                    trConn.Disconnect();

                    //返回结果
                    rstEntity.Status = Constant.ServiceResultStatus.ConcurrencyError;
                    rstEntity.Message = string.Format(Messages.MSG_CMN_W001, "质量考核策略", "停用");
                    // Returning here skips the detail deletes, so a refused stop removes no rows.
                    return rstEntity;
                }

                //删除质量考核策略详细表
                //Sql
                strMasterSql.Clear();
                // Detail rows are removed physically, unlike the master, which is only flagged; a
                // later copy from this strategy would therefore copy no details.
                strMasterSql.Append(@"Delete from TP_TAT_QualityDetail
                               Where QualityID = :QualityID");
                //参数
                OracleParameter[] detailDelParameters = new OracleParameter[]               
                {
                    new OracleParameter(":QualityID", OracleDbType.Int32, dfEntity.QualityID, ParameterDirection.Input)            
                };

                // Deleted counts are added to intResultNum, but the sum is not checked afterwards,
                // so a strategy with no detail rows still commits.
                intResultNum = intResultNum + trConn.ExecuteNonQuery(strMasterSql.ToString(), detailDelParameters);
                strMasterSql.Clear();
                // The second delete reuses the first parameter array, since both statements bind
                // only :QualityID.
                strMasterSql.Append(@"Delete from TP_TAT_QualityGoodsDetail
                               Where QualityID = :QualityID");
                // Once both deletes finish without an exception the method always commits; there
                // is no row-count check after this point.
                intResultNum = intResultNum + trConn.ExecuteNonQuery(strMasterSql.ToString(), detailDelParameters);

                //成功 提交
                trConn.Commit();
                //关闭事务连接
                trConn.Disconnect();

                //返回结果
                rstEntity.Status = Constant.ServiceResultStatus.Success;
                // Success is reported whatever the number of detail rows deleted.
                rstEntity.Message = string.Format(Messages.MSG_CMN_I001, "质量考核策略", "停用");

                // The transaction is committed and disconnected by this point.
                return rstEntity;
            }
            catch (Exception e)
            {
                //事务处于活动状态则Rollback
                if (trConn.ConnState == ConnectionState.Open)
                {
                    //回滚
                    trConn.Rollback();
                    //关闭事务连接
                    trConn.Disconnect();
                }
                //返回结果
                rstEntity.Exception = e;
                // An exception in either delete lands here, and the rollback also undoes the
                // ValueFlag change.
                rstEntity.Status = Constant.ServiceResultStatus.Exception;
                return rstEntity;
            }


        }
        #endregion
    }
}
