/*
 * Saves basic salary strategy detail rows and attendance assessment records to Oracle tables. It
 * turns the row state of each DataSet row into an INSERT, UPDATE or DELETE. EditBasicSalaryDetail
 * and EditAttendanceDetail take an optional transaction. With a caller's transaction they only run
 * statements, leaving commit and close to the caller; with null they open, finish and close their
 * own. AddAttendance and UpdateAttendance write the header row, then pass the same open
 * transaction to EditAttendanceDetail, so header and details commit or roll back together.
 * StopAttendance disables a record and removes its detail and fine rows; ValidationAttendance runs
 * two read-only checks on the caller's transaction.
 */
using System;
using System.Data;
using Oracle.DataAccess.Client;
using System.Text;
using Brisalin.LANLEVO.PRD.Basics.BaseResources;
using Brisalin.LANLEVO.PRD.Basics.BaseResources.Constant;
using Brisalin.LANLEVO.PRD.Service.DataModels;
using Brisalin.LANLEVO.PRD.Basics.DataAccess;
using Brisalin.LANLEVO.PRD.WCF.DataModels;


namespace Brisalin.LANLEVO.PRD.Service.TATModuleLogic
{
    public partial class TATModuleLogicDAL
    {
        #region 基本工资策略
        /// <summary>
        /// 修改基本工资策略明细表
        /// </summary>
        /// <param name="dsDetail">工种明细信息</param>
        /// <returns>ServiceResultEntity</returns>
        public static ServiceResultEntity EditBasicSalaryDetail(int BasicSalaryID, DataSet dsDetail, SUserInfo userInfo, IDBTransaction oracleTrConn)
        {
            // Declared before the try so the catch block can read it. If creating the transaction
            // throws, the flag is still false and the catch never touches the connection.
            bool autoCommit = false;
            try
            {
                // Running total of rows affected by every statement in the loop. It is only used
                // to choose between commit and rollback when this method owns the transaction.
                Int32 result = 0;

                // autoCommit records whether this method created the transaction, because only the
                // owner may connect, commit, roll back and disconnect it.
                if (oracleTrConn == null)
                {
                    oracleTrConn = ClsDbFactory.CreateDBTransaction(DataBaseType.Oracle, DataManager.ConnectionString);
                    autoCommit = true;
                }

                // On the caller-owned path this entity is returned with no status or message set,
                // so callers in that mode should not read meaning from it.
                ServiceResultEntity rEntity = new ServiceResultEntity();
                StringBuilder sbSql = new StringBuilder();
                #region 修改基本工资策略明细表
                // A transaction passed in is never connected here; it must already be open. The
                // callers in this file call Connect before passing theirs.
                if (autoCommit)
                {
                    oracleTrConn.Connect();
                }

                // Only the first table is read. Rows in the Unchanged or Detached state match none
                // of the branches below, so they are skipped and add nothing to result.
                DataTable dta = dsDetail.Tables[0];
                foreach (DataRow dr in dta.Rows)
                {
                    if (dr.RowState == DataRowState.Added)
                    {
                        // An added row with no job type is skipped silently: nothing is written or
                        // counted. A set made up only of such rows therefore ends with result 0.
                        if (dr["JobsId"] == DBNull.Value)
                            continue;

                        sbSql.Clear();
                        // BasicSalaryID comes from the argument, not the row, so every inserted
                        // detail belongs to the strategy named by the caller. AccountID and both
                        // user columns come from userInfo.
                        sbSql.Append(@"Insert into TP_TAT_BasicSalaryDetail(BasicSalaryID,JobsID,BasicSalary,
                                            Subsidy,MinimumSalary,AccountID,
                                            CreateUserID,UpdateUserID)
                                       Values(:BasicSalaryID,:JobsID,:BasicSalary,
                                            :Subsidy,:MinimumSalary,:AccountID,
                                            :CreateUserID,:UpdateUserID)");
                        OracleParameter[] oracleParameters = new OracleParameter[] 
                        {
                            new OracleParameter(":BasicSalaryID",OracleDbType.Int32,BasicSalaryID,ParameterDirection.Input),
                            new OracleParameter(":JobsID",OracleDbType.Int32,dr["JobsId"],ParameterDirection.Input),
                            new OracleParameter(":BasicSalary",OracleDbType.Decimal,dr["BasicSalary"],ParameterDirection.Input),
                            new OracleParameter(":Subsidy",OracleDbType.Decimal,dr["Subsidy"],ParameterDirection.Input),
                            new OracleParameter(":MinimumSalary",OracleDbType.Decimal,dr["MinimumSalary"],ParameterDirection.Input),
                            new OracleParameter(":AccountID",OracleDbType.Int32,userInfo.AccountID,ParameterDirection.Input),
                            new OracleParameter(":CreateUserID",OracleDbType.Int32,userInfo.UserID,ParameterDirection.Input),
                            new OracleParameter(":UpdateUserID",OracleDbType.Int32,userInfo.UserID,ParameterDirection.Input)
                        };
                        // ExecuteNonQuery returns the affected row count, normally 1 for a
                        // single-row insert, and it is added to the total.
                        result = result + oracleTrConn.ExecuteNonQuery(sbSql.ToString(), oracleParameters);
                    }
                    else if (dr.RowState == DataRowState.Modified)
                    {
                        sbSql.Clear();
                        // The row is found by its original job type and then given the current
                        // one. If a row loaded as JobsId 3 is edited to 5, the WHERE uses 3 and
                        // SET writes 5, so the existing record is re-keyed instead of a new one
                        // being added.
                        sbSql.Append(@"Update TP_TAT_BasicSalaryDetail
                                       Set JobsID=:JobsID,
                                           BasicSalary=:BasicSalary,
                                           Subsidy=:Subsidy,
                                           MinimumSalary=:MinimumSalary,
                                           UpdateUserID=:UpdateUserID
                                           Where BasicSalaryID=:BasicSalaryID and JobsID=:OriginalJobsID");
                        OracleParameter[] oracleParameters = new OracleParameter[] 
                        {
                            new OracleParameter(":BasicSalary",OracleDbType.Decimal,dr["BasicSalary"],ParameterDirection.Input),
                            new OracleParameter(":Subsidy",OracleDbType.Decimal,dr["Subsidy"],ParameterDirection.Input),
                            new OracleParameter(":MinimumSalary",OracleDbType.Decimal,dr["MinimumSalary"],ParameterDirection.Input),
                            new OracleParameter(":UpdateUserID",OracleDbType.Int32,userInfo.UserID,ParameterDirection.Input),
                            new OracleParameter(":BasicSalaryID",OracleDbType.Int32,BasicSalaryID,ParameterDirection.Input),
                            new OracleParameter(":JobsID",OracleDbType.Int32,dr["JobsId"],ParameterDirection.Input),
                            new OracleParameter(":OriginalJobsID",OracleDbType.Int32,dr["JobsId",DataRowVersion.Original],ParameterDirection.Input)
                        };
                        // If no stored row has the original job type, this adds 0. It does not
                        // raise an error, so a stale row goes unnoticed unless the total stays 0.
                        result = result + oracleTrConn.ExecuteNonQuery(sbSql.ToString(), oracleParameters);
                    }
                    else if (dr.RowState == DataRowState.Deleted)
                    {
                        sbSql.Clear();

                        // A deleted DataRow throws when its current values are read, so the job
                        // type is taken from DataRowVersion.Original in the parameters below.
                        sbSql.Append(@"Delete from TP_TAT_BasicSalaryDetail
                                       Where BasicSalaryID=:BasicSalaryID and JobsID=:JobsID");
                        OracleParameter[] oracleParameters = new OracleParameter[] 
                        {
                            new OracleParameter(":BasicSalaryID",OracleDbType.Int32,BasicSalaryID,ParameterDirection.Input),
                            new OracleParameter(":JobsID",OracleDbType.Int32,dr["JobsId",DataRowVersion.Original],ParameterDirection.Input)
                        };
                        result = result + oracleTrConn.ExecuteNonQuery(sbSql.ToString(), oracleParameters);
                        sbSql.Clear();
                    }

                }
                // With a caller's transaction, nothing is committed or closed here and the
                // affected-row total is not reported back. The caller decides the outcome.
                if (!autoCommit)
                {
                    return rEntity;
                }
                // This is reached only for a transaction created here. If no row was inserted,
                // updated or deleted, for example a data set with no changes or only rows without
                // a job type, everything rolls back and NoData is reported.
                if (autoCommit && result == 0)
                {
                    oracleTrConn.Rollback();
                    oracleTrConn.Disconnect();
                    rEntity.Status = ServiceResultStatus.NoData;
                    rEntity.Message = string.Format(Messages.MSG_CMN_W001, "基本工资策略", "新建");
                    return rEntity;
                }
                else
                {
                    // Any nonzero total commits. For example, one insert, one update and one
                    // delete that each touch a single row give result 3 and Success.
                    oracleTrConn.Commit();
                    oracleTrConn.Disconnect();
                    rEntity.Status = ServiceResultStatus.Success;
                    rEntity.Message = string.Format(Messages.MSG_CMN_I001, "基本工资策略", "新建");
                    return rEntity;
                }
                #endregion
            }
            catch (Exception e)
            {
                // Only a transaction created here is rolled back and closed. A caller's
                // transaction is left open for the caller, whose own catch block handles it once
                // the exception propagates.
                if (autoCommit && oracleTrConn.ConnState == ConnectionState.Open)
                {
                    oracleTrConn.Rollback();
                    oracleTrConn.Disconnect();
                }
                throw e;
            }
        }
        #endregion

        #region 出勤考核生成
        /// <summary>
        /// 新建出勤考核
        /// </summary>
        /// <param name="dfEntity">出勤考核实体</param>
        /// <param name="dsDetail">详细信息</param>
        public static ServiceResultEntity AddAttendance(AttendanceEntity dfEntity, DataSet dsDetail, SUserInfo userInfo)
        {
            // result holds only the header insert count, and it alone decides commit or rollback.
            // detailResult receives the copy counts but is not used in that decision.
            int result = 0;
            int detailResult = 0;

            // Created outside the try so the catch block can roll it back. A failure during
            // creation itself propagates to the caller instead of coming back as an Exception
            // status.
            IDBTransaction trConn = ClsDbFactory.CreateDBTransaction(DataBaseType.Oracle, DataManager.ConnectionString);

            ServiceResultEntity rEntity = new ServiceResultEntity();
            try
            {
                trConn.Connect();

                StringBuilder sbSql = new StringBuilder();

                // 出勤考核表序列

                sbSql.Clear();
                // The new key is drawn from the sequence first, so the same value can be used for
                // the header and for every copied or edited detail row. Oracle sequence values are
                // not returned on rollback, so a failed save leaves a gap in the IDs.
                sbSql.Append("select SEQ_TAT_ATTENDANCE_ID.nextval from dual");
                // GetSqlResultToStr returns the value as a string, and Convert.ToInt32 turns it
                // into the int key.
                int attendanceID = Convert.ToInt32(trConn.GetSqlResultToStr(sbSql.ToString(), null));

                // 出勤考核
                sbSql.Clear();
                // AuditStatus is written as supplied by the entity, not forced to a starting value
                // here.
                sbSql.Append(@"Insert into TP_TAT_Attendance
                               (AttendanceID,AttendanceName,
                               BeginAccountMonth,Remarks,AuditStatus,AccountID,CreateUserID,UpdateUserID)
                               Values
                               (:AttendanceID,:AttendanceName,
                               :BeginAccountMonth,:Remarks,:AuditStatus,:AccountID,:CreateUserID,:UpdateUserID)");
                OracleParameter[] oracleParameters = new OracleParameter[]
                {
                    new OracleParameter(":AttendanceID",OracleDbType.Int32,attendanceID,ParameterDirection.Input),
                    new OracleParameter(":AttendanceName",OracleDbType.NVarchar2,dfEntity.AttendanceName,ParameterDirection.Input),
                    new OracleParameter(":BeginAccountMonth",OracleDbType.Date,dfEntity.BeginAccountMonth,ParameterDirection.Input),
                    new OracleParameter(":Remarks",OracleDbType.NVarchar2,dfEntity.Remarks,ParameterDirection.Input),
                    new OracleParameter(":AuditStatus",OracleDbType.Int32,dfEntity.AuditStatus,ParameterDirection.Input),
                    new OracleParameter(":AccountID",OracleDbType.Int32,userInfo.AccountID,ParameterDirection.Input),
                    new OracleParameter(":CreateUserID",OracleDbType.Int32,userInfo.UserID,ParameterDirection.Input),
                    new OracleParameter(":UpdateUserID",OracleDbType.Int32,userInfo.UserID,ParameterDirection.Input)
                };
                result = trConn.ExecuteNonQuery(sbSql.ToString(), oracleParameters);

                // 复制出勤考核明细表
                if (dfEntity.CopyId == 0)
                {
                    // Passing trConn makes EditAttendanceDetail run inside this transaction
                    // without committing or closing it. Its return value is ignored; if it throws,
                    // the catch here rolls back the header as well.
                    EditAttendanceDetail(attendanceID, dsDetail, userInfo, trConn);
                }
                else
                {
                    sbSql.Clear();
                    // INSERT ... SELECT copies every detail row of the source record in one
                    // statement, stamping the new AttendanceID and the current user. AccountID is
                    // carried over from the source rows, not taken from userInfo.
                    sbSql.Append(@"Insert into TP_TAT_AttendanceDetail
                               (AttendanceID,JobsID,RestmMode,Monday,Tuesday,Wednesday,Thursday,Friday,Saturday,Sunday,RestDays,PunishMode,
                                AccountID,CreateUserID,UpdateUserID)
                               Select :AttendanceID,JobsID,RestmMode,Monday,Tuesday,Wednesday,Thursday,Friday,Saturday,Sunday,RestDays,PunishMode,
                                AccountID,:CreateUserID,:UpdateUserID
                               From TP_TAT_AttendanceDetail Where AttendanceID = :CopyWagesID");
                    oracleParameters = new OracleParameter[]
                        {
                            new OracleParameter(":AttendanceID",OracleDbType.Int32,attendanceID,ParameterDirection.Input),
                            new OracleParameter(":CreateUserID",OracleDbType.Int32,userInfo.UserID,ParameterDirection.Input),
                            new OracleParameter(":UpdateUserID",OracleDbType.Int32,userInfo.UserID,ParameterDirection.Input),
                            new OracleParameter(":CopyWagesID",OracleDbType.Int32,dfEntity.CopyId,ParameterDirection.Input)
                        };
                    detailResult = trConn.ExecuteNonQuery(sbSql.ToString(), oracleParameters);

                    sbSql.Clear();
                    // Fine rules are copied the same way, keyed by job type. A source with no fine
                    // rules copies zero rows, which is not treated as an error.
                    sbSql.Append(@"Insert into TP_TAT_AttFinesRules
                               (AttendanceID,JobsID,BeginAbsentDays,EndAbsentDays,PunishAmount,
                                AccountID,CreateUserID,UpdateUserID)
                               Select :AttendanceID,JobsID,BeginAbsentDays,EndAbsentDays,PunishAmount,
                                AccountID,:CreateUserID,:UpdateUserID
                               From TP_TAT_AttFinesRules Where AttendanceID = :CopyWagesID");
                    oracleParameters = new OracleParameter[]
                        {
                            new OracleParameter(":AttendanceID",OracleDbType.Int32,attendanceID,ParameterDirection.Input),
                            new OracleParameter(":CreateUserID",OracleDbType.Int32,userInfo.UserID,ParameterDirection.Input),
                            new OracleParameter(":UpdateUserID",OracleDbType.Int32,userInfo.UserID,ParameterDirection.Input),
                            new OracleParameter(":CopyWagesID",OracleDbType.Int32,dfEntity.CopyId,ParameterDirection.Input)
                        };
                    // This overwrites the detail copy count. Neither count affects the outcome, so
                    // copying from a record with no details still succeeds.
                    detailResult = trConn.ExecuteNonQuery(sbSql.ToString(), oracleParameters);
                }

                // Zero means the header row was not inserted. The rollback then also discards any
                // detail rows written above.
                if (result == 0)
                {
                    trConn.Rollback();
                    trConn.Disconnect();
                    rEntity.Status = ServiceResultStatus.NoData;
                    rEntity.Message = string.Format(Messages.MSG_CMN_W001, "出勤考核", "新建");
                    return rEntity;
                }
                else
                {
                    trConn.Commit();
                    trConn.Disconnect();
                    rEntity.Status = ServiceResultStatus.Success;
                    rEntity.Message = string.Format(Messages.MSG_CMN_I001, "出勤考核", "新建");
                    return rEntity;
                }
            }
            catch (Exception e)
            {
                // Errors are turned into an Exception status in the result instead of being
                // rethrown, unlike the two Edit…Detail methods, which rethrow.
                if (trConn.ConnState == ConnectionState.Open)
                {
                    trConn.Rollback();
                    trConn.Disconnect();
                }
                rEntity.Exception = e;
                rEntity.Status = ServiceResultStatus.Exception;
                return rEntity;
            }
        }
        #endregion

        #region 出勤考核修改
        /// <summary>
        /// 修改出勤考核
        /// </summary>
        /// <param name="dfEntity">出勤考核实体</param>
        /// <param name="dsDetail">详细信息</param>
        public static ServiceResultEntity UpdateAttendance(AttendanceEntity dfEntity, DataSet dsDetail, SUserInfo userInfo)
        {
            int result = 0;

            IDBTransaction trConn = ClsDbFactory.CreateDBTransaction(DataBaseType.Oracle, DataManager.ConnectionString);

            ServiceResultEntity rEntity = new ServiceResultEntity();
            try
            {
                trConn.Connect();

                StringBuilder sbSql = new StringBuilder();

                // Optimistic concurrency: the row is updated only while its stored OPTimeStamp
                // still equals the value the entity was loaded with. On a mismatch the statement
                // matches nothing and returns 0.
                sbSql.Append(@"Update TP_TAT_Attendance
                               Set AttendanceName=:AttendanceName,
                                   BeginAccountMonth=:BeginAccountMonth,
                                   Remarks=:Remarks,
                                   UpdateUserID=:UpdateUserID
                             Where AttendanceID=:AttendanceID
                               And OPTimeStamp=:OPTimeStamp");
                OracleParameter[] oracleParameters = new OracleParameter[]
                {
                    new OracleParameter(":AttendanceName",OracleDbType.NVarchar2,dfEntity.AttendanceName,ParameterDirection.Input),
                    new OracleParameter(":BeginAccountMonth",OracleDbType.Date,dfEntity.BeginAccountMonth,ParameterDirection.Input),
                    new OracleParameter(":Remarks",OracleDbType.NVarchar2,dfEntity.Remarks,ParameterDirection.Input),
                    new OracleParameter(":UpdateUserID",OracleDbType.Int32,userInfo.UserID,ParameterDirection.Input),
                    new OracleParameter(":AttendanceID",OracleDbType.Int32,dfEntity.AttendanceID,ParameterDirection.Input),
                    new OracleParameter(":OPTimeStamp",OracleDbType.TimeStamp,dfEntity.OPTimeStamp,ParameterDirection.Input)
                };
                result = trConn.ExecuteNonQuery(sbSql.ToString(), oracleParameters);

                // The details are edited even when the header update matched nothing. In that case
                // the rollback below also undoes those detail changes, so the save is all or
                // nothing.
                EditAttendanceDetail(dfEntity.AttendanceID, dsDetail, userInfo, trConn);

                // A zero count here is reported as ConcurrencyError, not NoData, because the key
                // and timestamp together failed to match a row.
                if (result == 0)
                {
                    trConn.Rollback();
                    trConn.Disconnect();
                    rEntity.Status = ServiceResultStatus.ConcurrencyError;
                    rEntity.Message = string.Format(Messages.MSG_CMN_W001, "出勤考核", "修改");
                    return rEntity;
                }
                else
                {
                    trConn.Commit();
                    trConn.Disconnect();
                    rEntity.Status = ServiceResultStatus.Success;
                    rEntity.Message = string.Format(Messages.MSG_CMN_I001, "出勤考核", "修改");
                    return rEntity;
                }
            }
            catch (Exception e)
            {
                if (trConn.ConnState == ConnectionState.Open)
                {
                    trConn.Rollback();
                    trConn.Disconnect();
                }
                rEntity.Exception = e;
                rEntity.Status = ServiceResultStatus.Exception;
                return rEntity;
            }
        }

        /// <summary>
        /// 修改出勤考核表
        /// </summary>
        /// <param name="dsDetail">工种明细信息</param>
        /// <returns>ServiceResultEntity</returns>
        public static ServiceResultEntity EditAttendanceDetail(int AttendanceID, DataSet dsDetail, SUserInfo userInfo, IDBTransaction oracleTrConn)
        {
            // Declared before the try so the catch block can tell whether this method owns the
            // connection. It stays false if creation fails.
            bool autoCommit = false;
            try
            {
                // Sum of rows affected by every statement below, including the second delete for
                // fine rules.
                Int32 result = 0;

                // autoCommit records whether this method created the transaction, because only the
                // owner may connect, commit, roll back and disconnect it.
                if (oracleTrConn == null)
                {
                    oracleTrConn = ClsDbFactory.CreateDBTransaction(DataBaseType.Oracle, DataManager.ConnectionString);
                    autoCommit = true;
                }

                ServiceResultEntity rEntity = new ServiceResultEntity();
                StringBuilder sbSql = new StringBuilder();
                #region 修改出勤考核明细表
                if (autoCommit)
                {
                    oracleTrConn.Connect();
                }

                // Only the first table is read. Unchanged and Detached rows fall through every
                // branch and are neither written nor counted.
                DataTable dta = dsDetail.Tables[0];
                foreach (DataRow dr in dta.Rows)
                {
                    // Unlike the salary detail method, an added row with a null job type is not
                    // skipped here. It goes straight to the insert with whatever JobsId holds.
                    if (dr.RowState == DataRowState.Added)
                    {
                        sbSql.Clear();
                        // Only the keys, the account and the audit users are set by this insert.
                        // The rest of the detail columns, such as the weekday and rest settings,
                        // are not written here.
                        sbSql.Append(@"Insert into TP_TAT_AttendanceDetail(AttendanceID,JobsID,AccountID,
                                            CreateUserID,UpdateUserID)
                                       Values(:AttendanceID,:JobsID,:AccountID,
                                            :CreateUserID,:UpdateUserID)");
                        OracleParameter[] oracleParameters = new OracleParameter[] 
                        {
                            new OracleParameter(":AttendanceID",OracleDbType.Int32,AttendanceID,ParameterDirection.Input),
                            new OracleParameter(":JobsID",OracleDbType.Int32,dr["JobsId"],ParameterDirection.Input),
                            new OracleParameter(":AccountID",OracleDbType.Int32,userInfo.AccountID,ParameterDirection.Input),
                            new OracleParameter(":CreateUserID",OracleDbType.Int32,userInfo.UserID,ParameterDirection.Input),
                            new OracleParameter(":UpdateUserID",OracleDbType.Int32,userInfo.UserID,ParameterDirection.Input)
                        };
                        result = result + oracleTrConn.ExecuteNonQuery(sbSql.ToString(), oracleParameters);
                    }
                    else if (dr.RowState == DataRowState.Modified)
                    {
                        sbSql.Clear();
                        // A modified row only gets a new UpdateUserID. It is matched by its
                        // current JobsId, so this statement neither re-keys the row nor writes its
                        // other edited values.
                        sbSql.Append(@"Update TP_TAT_AttendanceDetail
                                       Set UpdateUserID=:UpdateUserID
                                           Where AttendanceID=:AttendanceID and JobsID=:JobsID");
                        OracleParameter[] oracleParameters = new OracleParameter[] 
                        {
                            new OracleParameter(":UpdateUserID",OracleDbType.Int32,userInfo.UserID,ParameterDirection.Input),
                            new OracleParameter(":AttendanceID",OracleDbType.Int32,AttendanceID,ParameterDirection.Input),
                            new OracleParameter(":JobsID",OracleDbType.Int32,dr["JobsId"],ParameterDirection.Input)
                        };
                        result = result + oracleTrConn.ExecuteNonQuery(sbSql.ToString(), oracleParameters);
                    }
                    else if (dr.RowState == DataRowState.Deleted)
                    {
                        sbSql.Clear();

                        // Deleting a job type from the record removes both its detail row and its
                        // fine rules. This keeps the fine-rule rows from outliving their detail.
                        sbSql.Append(@"Delete from TP_TAT_AttendanceDetail
                                       Where AttendanceID=:AttendanceID and JobsID=:JobsID");
                        OracleParameter[] oracleParameters = new OracleParameter[] 
                        {
                            new OracleParameter(":AttendanceID",OracleDbType.Int32,AttendanceID,ParameterDirection.Input),
                            new OracleParameter(":JobsID",OracleDbType.Int32,dr["JobsId",DataRowVersion.Original],ParameterDirection.Input)
                        };
                        result = result + oracleTrConn.ExecuteNonQuery(sbSql.ToString(), oracleParameters);
                        sbSql.Clear();

                        sbSql.Append(@"Delete from TP_TAT_AttFinesRules
                                       Where AttendanceID=:AttendanceID and JobsID=:JobsID");
                        // The same parameter array is reused because both deletes use the same two
                        // placeholders. For example, one detail row with two fine bands adds 1 + 2
                        // = 3 to result.
                        result = result + oracleTrConn.ExecuteNonQuery(sbSql.ToString(), oracleParameters);
                    }

                }

                // With a caller's transaction, nothing is committed here and the empty result
                // entity is returned. AddAttendance and UpdateAttendance ignore it and decide on
                // their header count.
                if (!autoCommit)
                {
                    return rEntity;
                }
                // Only a self-owned transaction reaches this point. A data set with no added,
                // modified or deleted rows leaves result at 0 and is rolled back as NoData.
                if (autoCommit && result == 0)
                {
                    oracleTrConn.Rollback();
                    oracleTrConn.Disconnect();
                    rEntity.Status = ServiceResultStatus.NoData;
                    rEntity.Message = string.Format(Messages.MSG_CMN_W001, "出勤考核", "新建");
                    return rEntity;
                }
                else
                {
                    // A nonzero total commits and closes the connection this method opened.
                    oracleTrConn.Commit();
                    oracleTrConn.Disconnect();
                    rEntity.Status = ServiceResultStatus.Success;
                    rEntity.Message = string.Format(Messages.MSG_CMN_I001, "出勤考核", "新建");
                    return rEntity;
                }
                #endregion
            }
            catch (Exception e)
            {
                // A caller's transaction is not rolled back here. The rethrown exception reaches
                // the caller's catch block, which rolls back the whole unit of work.
                if (autoCommit && oracleTrConn.ConnState == ConnectionState.Open)
                {
                    oracleTrConn.Rollback();
                    oracleTrConn.Disconnect();
                }
                throw e;
            }
        }
        #endregion

        #region 出勤考核停用
        /// <summary>
        /// 停用出勤考核
        /// </summary>
        /// <param name="dfEntity">出勤考核实体</param>
        public static ServiceResultEntity StopAttendance(AttendanceEntity dfEntity, SUserInfo userInfo)
        {
            // Starts with the count from the concurrency-checked disable update; the delete counts
            // are added later but do not change the outcome.
            int result = 0;

            IDBTransaction trConn = ClsDbFactory.CreateDBTransaction(DataBaseType.Oracle, DataManager.ConnectionString);

            ServiceResultEntity rEntity = new ServiceResultEntity();
            try
            {
                trConn.Connect();
                DateTime dt = CommonModuleLogic.CommonModuleLogic.GetAccountDate(trConn, userInfo);
                StringBuilder sbSql = new StringBuilder();

                // Disabling sets ValueFlag to 0 instead of deleting the header row. It is guarded
                // by OPTimeStamp so a stale entity changes nothing.
                sbSql.Append(@"Update TP_TAT_Attendance
                               Set ValueFlag = 0
                             Where AttendanceID=:AttendanceID
                               And OPTimeStamp=:OPTimeStamp");
                OracleParameter[] oracleParameters = new OracleParameter[]
                {
                    new OracleParameter(":AttendanceID",OracleDbType.Int32,dfEntity.AttendanceID,ParameterDirection.Input),
                    new OracleParameter(":OPTimeStamp",OracleDbType.TimeStamp,dfEntity.OPTimeStamp,ParameterDirection.Input)
                };
                result = trConn.ExecuteNonQuery(sbSql.ToString(), oracleParameters);

                // The method stops before any delete when the timestamp check fails, so detail and
                // fine rows are only removed for a record that was actually disabled.
                if (result == 0)
                {
                    trConn.Rollback();
                    trConn.Disconnect();
                    rEntity.Status = ServiceResultStatus.ConcurrencyError;
                    rEntity.Message = string.Format(Messages.MSG_CMN_W001, "出勤考核", "停用");
                    return rEntity;
                }

                sbSql.Clear();

                // Once the header is disabled, all of its detail rows are removed. This is a hard
                // delete, unlike the flag change on the header.
                sbSql.Append(@"Delete from TP_TAT_AttendanceDetail
                               Where AttendanceID = :AttendanceID");
                oracleParameters = new OracleParameter[] 
                {
                    new OracleParameter(":AttendanceID",OracleDbType.Int32,dfEntity.AttendanceID,ParameterDirection.Input)
                };
                // These counts are added to result but never checked, so a record with no details
                // still commits as Success.
                result = result + trConn.ExecuteNonQuery(sbSql.ToString(), oracleParameters);
                sbSql.Clear();

                // The single-parameter array is reused because this delete also binds only
                // :AttendanceID.
                sbSql.Append(@"Delete from TP_TAT_AttFinesRules
                               Where AttendanceID = :AttendanceID");
                result = result + trConn.ExecuteNonQuery(sbSql.ToString(), oracleParameters);

                // Commit comes after both deletes, so the disable and the removals take effect
                // together or not at all.
                trConn.Commit();
                trConn.Disconnect();
                rEntity.Status = ServiceResultStatus.Success;
                rEntity.Message = string.Format(Messages.MSG_CMN_I001, "出勤考核", "停用");
                return rEntity;
            }
            catch (Exception e)
            {
                if (trConn.ConnState == ConnectionState.Open)
                {
                    trConn.Rollback();
                    trConn.Disconnect();
                }
                rEntity.Exception = e;
                rEntity.Status = ServiceResultStatus.Exception;
                return rEntity;
            }
        }
        #endregion

        #region 出勤考核验证
        /// <summary>
        /// 出勤考核启用验证
        /// </summary>
        /// <param name="dfEntity">出勤考核实体</param>
        public static int ValidationAttendance(IDBTransaction trConn, AttendanceEntity dfEntity, SUserInfo userInfo)
        {
            // Returns -999 when the first query finds a row, -998 when the second does, and 0
            // otherwise. The first check is decided first, so -999 wins when both match. It
            // neither connects nor commits, so the caller must pass an open transaction.
            try
            {
                StringBuilder sbSql = new StringBuilder();
                // Looks for any SystemDateType 5 row whose DateValue falls on or after the
                // record's BeginAccountMonth.
                sbSql.Append(@"Select * from TP_MST_SystemDate
                           Where SystemDateType = 5
                           and  DateValue >= :BeginAccountMonth");
                OracleParameter[] oracleParameters = new OracleParameter[] 
                {
                    new OracleParameter(":BeginAccountMonth",OracleDbType.Date,dfEntity.BeginAccountMonth,ParameterDirection.Input)
                };
                DataTable dt = trConn.GetSqlResultToDt(sbSql.ToString(), oracleParameters);
                if (dt.Rows.Count != 0)
                {
                    return -999;
                }

                sbSql.Clear();
                // Looks for an attendance record of the same account and start month that has
                // AuditStatus 1 and ValueFlag 1.
                sbSql.Append(@"Select * from TP_TAT_Attendance
                            Where  BeginAccountMonth = :BeginAccountMonth
                           and AccountID=:AccountID
                           and AuditStatus = 1
                           and ValueFlag = 1");
                oracleParameters = new OracleParameter[] 
                {
                    new OracleParameter(":BeginAccountMonth",OracleDbType.Date,dfEntity.BeginAccountMonth,ParameterDirection.Input),
                    new OracleParameter(":AccountID",OracleDbType.Int32,userInfo.AccountID,ParameterDirection.Input)
                };
                DataTable dt2 = trConn.GetSqlResultToDt(sbSql.ToString(), oracleParameters);

                if (dt2.Rows.Count != 0)
                {
                    // Reached only when the first check found nothing; 0 means both checks passed.
                    return -998;
                }

                return 0;
            }
            catch (Exception e)
            {
                // Rethrown without rollback because the transaction belongs to the caller.
                throw e;
            }
        }
        #endregion
    }
}
