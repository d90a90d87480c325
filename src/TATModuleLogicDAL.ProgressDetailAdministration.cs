/*
 * Provides the data-access steps for two kinds of assessment rules stored in Oracle: progress
 * rules (TP_TAT_Progress with detail rows in TP_TAT_ProgressDetail) and administration rules
 * (TP_TAT_Administration with details in TP_TAT_AdminDetail). Each public method that returns a
 * ServiceResultEntity builds its own transaction object from ClsDbFactory, connects, runs
 * parameterized SQL, and then commits or rolls back before disconnecting. The result is reported
 * through Status and Message rather than by throwing. Updates, approvals and stops are guarded by
 * OPTimeStamp, so a zero-row update is reported as ConcurrencyError. ValidationAdministration is
 * the one helper that works on a transaction supplied by its caller, and AuditAdministration calls
 * it before approving. Stopping a rule sets its ValueFlag to 0 and deletes its detail rows in the
 * same transaction.
 */
using System;
using System.Data;
using System.Text;
using Brisalin.LANLEVO.PRD.Basics.BaseResources;
using Brisalin.LANLEVO.PRD.Basics.BaseResources.Constant;
using Brisalin.LANLEVO.PRD.Basics.DataAccess;
using Brisalin.LANLEVO.PRD.Service.DataModels;
using Brisalin.LANLEVO.PRD.Service.CommonModuleLogic;
using Brisalin.LANLEVO.PRD.WCF.DataModels;
using Oracle.DataAccess.Client;

namespace Brisalin.LANLEVO.PRD.Service.TATModuleLogic
{
    /// <summary>
    /// 进度考核业务逻辑的DAL层
    /// </summary>
    public partial class TATModuleLogicDAL
    {
        /// <summary>
        /// [DAL]进度考核停用
        /// </summary>
        /// <returns>处理结果</returns>
        public static ServiceResultEntity StopProgress(
           ProgressEntity dfEntity, SUserInfo userInfo)
        {
            int iResult = 0;
            // A new transaction object is created on every call and nothing is shared between
            // calls, so every exit path below must end it with Commit or Rollback and then
            // Disconnect, as each branch does.
            IDBTransaction trConn = ClsDbFactory.CreateDBTransaction(
                DataBaseType.Oracle, DataManager.ConnectionString);
            var trResult = new ServiceResultEntity();

            try
            {
                //1.1 ConnOpen
                trConn.Connect();
                DateTime accountMonth = CommonModuleLogic.CommonModuleLogic.GetAccountDate(trConn, userInfo);
                var sSqlString = new StringBuilder();
                // Stopping is a soft disable: the header row stays and only ValueFlag changes. The
                // caller must pass the OPTimeStamp it last read, or the WHERE clause matches
                // nothing.
                sSqlString.Append(@"Update TP_TAT_Progress
                               Set ValueFlag = 0
                             Where ProgressID=:ProgressID
                               And OPTimeStamp=:OPTimeStamp");
                var udpParam = new OracleParameter[]
                {
                    new OracleParameter(":ProgressID",OracleDbType.Int32,
                    dfEntity.ProgressID, ParameterDirection.Input),
                     new OracleParameter(":OPTimeStamp",OracleDbType.TimeStamp,
                    dfEntity.OPTimeStamp, ParameterDirection.Input)
                };
                iResult = trConn.ExecuteNonQuery(sSqlString.ToString(), udpParam);
                // Zero rows updated means the rule was not found or its timestamp no longer
                // matches. The method rolls back and returns ConcurrencyError without touching the details.
                if (iResult == 0)
                {
                    // No row changed, so this rollback only ends the open transaction before the
                    // connection is released.
                    trConn.Rollback();
                    trConn.Disconnect();

                    trResult.Status = ServiceResultStatus.ConcurrencyError;
                    // Both messages come from shared templates that take the rule name and the
                    // action as their two format arguments.
                    trResult.Message = String.Format(Messages.MSG_CMN_W001, "进度考核策略", "停用");
                    return trResult;
                }

                sSqlString.Clear();
                // Detail rows are deleted physically, unlike the header. Because this runs in the
                // same transaction as the flag update, both take effect together at commit or
                // neither does. A rule with no detail rows is not an error.
                sSqlString.Append(@"Delete from TP_TAT_ProgressDetail
                               Where ProgressID = :ProgressID");
                var udParam = new OracleParameter[]
                {
                    new OracleParameter(":ProgressID",OracleDbType.Int32,
                    dfEntity.ProgressID, ParameterDirection.Input)
                };
                iResult += trConn.ExecuteNonQuery(sSqlString.ToString(), udParam);

                //1.4 Transaction Commit & DB Disconnect & return
                trConn.Commit();
                trConn.Disconnect();

                // Success is reported whether or not any detail rows were deleted.
                trResult.Status = ServiceResultStatus.Success;
                trResult.Message = String.Format(Messages.MSG_CMN_I001, "进度考核策略", "停用");
                return trResult;
            }
            catch (Exception ae)
            {
                // Rollback and disconnect run only if the connection actually opened. A failure
                // inside Connect returns Exception without either call.
                if (trConn.ConnState == ConnectionState.Open)
                {
                    trConn.Rollback();
                    trConn.Disconnect();
                }

                // The exception is stored in the result and not rethrown, so callers must inspect
                // Status instead of relying on their own catch blocks.
                trResult.Exception = ae;
                trResult.Status = ServiceResultStatus.Exception;
                return trResult;
            }
        }

        /// <summary>
        /// [DAL]进度考核明细编辑方法
        /// </summary>
        /// <returns>处理结果</returns>
        public static ServiceResultEntity EditProgressDetail(int ProgressID, DataSet dsSourse, SUserInfo userInfo)
        {
            int iResult = 0;
            IDBTransaction trConn = ClsDbFactory.CreateDBTransaction(
                DataBaseType.Oracle, DataManager.ConnectionString);
            var trResult = new ServiceResultEntity();

            try
            {
                //1.1 ConnOpen
                trConn.Connect();
                var sSqlString = new StringBuilder();
                // Only the first table of the DataSet is read. Every statement binds the
                // ProgressID argument rather than a column of the row, so all rows in the table
                // are saved under that one rule.
                var dtStation = dsSourse.Tables[0];
                // Only rows in the Added, Modified or Deleted state cause SQL. Unchanged and
                // Detached rows are skipped. An empty table commits nothing and still reports
                // Success.
                foreach (DataRow row in dtStation.Rows)
                {

                    // For a new row, a null BaseAmount or IsEnd is replaced with 0 in the caller's
                    // own row before binding, so the caller's DataSet also shows the defaults.
                    // Writing to an Added row leaves it Added.
                    if (row.RowState == DataRowState.Added)
                    {

                        if (row["BaseAmount"] == DBNull.Value)
                        {
                            row["BaseAmount"] = 0;
                        }

                        if (row["IsEnd"] == DBNull.Value)
                        {
                            row["IsEnd"] = 0;
                        }

                        sSqlString.Clear();
                        // CreateUserID and UpdateUserID are both set to the current user, and
                        // AccountID comes from the user's account, not from the row.
                        sSqlString.Append(@"Insert into TP_TAT_ProgressDetail(ProgressID,JobsID,BaseAmount,
                                            IsEnd,AccountID,CreateUserID,UpdateUserID)
                                       Values(:ProgressID,:JobsID,:BaseAmount,
                                            :IsEnd,:AccountID,:CreateUserID,:UpdateUserID)");
                        var inParam = new OracleParameter[]
                        {                            
                            new OracleParameter(":ProgressID",OracleDbType.Int32,
                            ProgressID, ParameterDirection.Input),									
                            new OracleParameter(":JobsID",OracleDbType.Int32,
                            row["JobsId"], ParameterDirection.Input),
							new OracleParameter(":BaseAmount",OracleDbType.Decimal,
							row["BaseAmount"], ParameterDirection.Input),
							new OracleParameter(":IsEnd",OracleDbType.Int32,
							row["IsEnd"], ParameterDirection.Input),                            
                            new OracleParameter(":AccountID",OracleDbType.Int32,
                            userInfo.AccountID, ParameterDirection.Input),
                            new OracleParameter(":CreateUserID",OracleDbType.Int32,
                            userInfo.UserID, ParameterDirection.Input),
                            new OracleParameter(":UpdateUserID",OracleDbType.Int32,
                            userInfo.UserID, ParameterDirection.Input)
                        };
                        // These are three separate if blocks, but filling in the null defaults
                        // does not change RowState, so at most one branch runs for any row.
                        iResult += trConn.ExecuteNonQuery(sSqlString.ToString(), inParam);
                    }
                    // A Modified row gets the same null-to-0 defaults, and those writes keep it
                    // Modified.
                    if (row.RowState == DataRowState.Modified)
                    {

                        if (row["BaseAmount"] == DBNull.Value)
                        {
                            row["BaseAmount"] = 0;
                        }

                        if (row["IsEnd"] == DBNull.Value)
                        {
                            row["IsEnd"] = 0;
                        }

                        sSqlString.Clear();
                        // The update is keyed by ProgressID and the row's original JobsId, so a
                        // changed JobsId moves the stored row to the new job.
                        sSqlString.Append(@"Update TP_TAT_ProgressDetail
                                       Set JobsID = :JobsID,
                                           BaseAmount = :BaseAmount,
                                           IsEnd = :IsEnd,
                                           UpdateUserID = :UpdateUserID
                                       Where ProgressID = :ProgressID and JobsID = :OriginalJobsID ");
                        var upParam = new OracleParameter[]
                        {
                            new OracleParameter(":BaseAmount",OracleDbType.Decimal,
							row["BaseAmount"], ParameterDirection.Input),
							new OracleParameter(":IsEnd",OracleDbType.Int32,
							row["IsEnd"], ParameterDirection.Input),
                            new OracleParameter(":UpdateUserID",OracleDbType.Int32,
                            userInfo.UserID, ParameterDirection.Input),
                            new OracleParameter(":ProgressID",OracleDbType.Int32,
                            ProgressID, ParameterDirection.Input),									
                            new OracleParameter(":JobsID",OracleDbType.Int32,
                            row["JobsId"], ParameterDirection.Input),
                            new OracleParameter(":OriginalJobsID",OracleDbType.Int32,
                            row["JobsId",DataRowVersion.Original], ParameterDirection.Input)
                        };
                        iResult += trConn.ExecuteNonQuery(sSqlString.ToString(), upParam);
                    }

                    // A Deleted row has no current version, so reading row["JobsId"] without a
                    // version would throw. The key is therefore read from the Original version,
                    // which matches the row as it was loaded.
                    if (row.RowState == DataRowState.Deleted)
                    {

                        sSqlString.Clear();
                        sSqlString.Append(@"Delete From TP_TAT_ProgressDetail
                                       Where ProgressID = :ProgressID 
                                       and JobsID = :JobsID");
                        var upParam = new OracleParameter[]
                        {
                            new OracleParameter(":ProgressID",OracleDbType.Int32,
                            ProgressID, ParameterDirection.Input),									
                            new OracleParameter(":JobsID",OracleDbType.Int32,
                            row["JobsId",DataRowVersion.Original], ParameterDirection.Input)
                        };
                        iResult += trConn.ExecuteNonQuery(sSqlString.ToString(), upParam);
                    }
                }

                // Statements for all rows commit together, so a failure on any row sends control
                // to the catch and rolls back the whole batch. AcceptChanges is never called, so
                // after a successful save the caller's rows keep their Added, Modified or Deleted
                // states.
                trConn.Commit();
                trConn.Disconnect();

                trResult.Status = ServiceResultStatus.Success;
                trResult.Message = String.Format(Messages.MSG_CMN_I001, "进度考核明细", "保存");
                return trResult;

            }
            catch (Exception ae)
            {
                if (trConn.ConnState == ConnectionState.Open)
                {
                    trConn.Rollback();
                    trConn.Disconnect();
                }

                trResult.Exception = ae;
                trResult.Status = ServiceResultStatus.Exception;
                return trResult;
            }

        }

        /// <summary>
        /// [DAL]行政考核新建方法
        /// </summary>
        /// <returns>处理结果</returns>
        public static ServiceResultEntity AddAdministration(
          AdministrationEntity dfEntity, SUserInfo userInfo)
        {
            int iResult = 0;
            int iCopy = 0;
            IDBTransaction trConn = ClsDbFactory.CreateDBTransaction(
                DataBaseType.Oracle, DataManager.ConnectionString);
            var trResult = new ServiceResultEntity();

            try
            {
                //1.1 ConnOpen
                trConn.Connect();

                //1.2 SQL Statement
                var sSqlString = new StringBuilder();
                sSqlString.Clear();
                // The key is drawn from the sequence before the insert so that the header row and
                // any copied detail rows share the same value. A sequence value is used up even if
                // the transaction later rolls back, so IDs can have gaps.
                sSqlString.Append("select seq_tat_administration_id.nextval from dual");
                // The scalar comes back as text and is parsed here. A value that does not fit in
                // Int32 throws, which the catch turns into an Exception result.
                int iAdministrationID = Convert.ToInt32(trConn.GetSqlResultToStr(sSqlString.ToString(), null));

                sSqlString.Clear();
                // AuditStatus is stored exactly as the caller supplies it. No validation runs on
                // creation; the unlock-month and duplicate checks run only when
                // AuditStatus.Approved is requested in AuditAdministration.
                sSqlString.Append(@"Insert into TP_TAT_Administration
                               (AdministrationID,AdministrationName,
                               SalaryType,AdministrationType,
                               BeginAccountMonth,Remarks,
                               AuditStatus,AccountID,
                               CreateUserID,UpdateUserID)
                               Values
                               (:AdministrationID,:AdministrationName,:SalaryType,:AdministrationType,
                               :BeginAccountMonth,:Remarks,:AuditStatus,:AccountID,:CreateUserID,:UpdateUserID)");

                var inParam = new OracleParameter[]
                {
                    new OracleParameter(":AdministrationID",OracleDbType.Int32,
                    iAdministrationID, ParameterDirection.Input),
                    new OracleParameter(":AdministrationName", OracleDbType.Varchar2,
                    dfEntity.AdministrationName, ParameterDirection.Input),
                    new OracleParameter(":SalaryType",OracleDbType.Int32,
					dfEntity.SalaryType, ParameterDirection.Input),
					new OracleParameter(":AdministrationType",OracleDbType.Int32,
					dfEntity.AdministrationType, ParameterDirection.Input),
                    new OracleParameter(":BeginAccountMonth",OracleDbType.Date,
                    dfEntity.BeginAccountMonthStart, ParameterDirection.Input),
					new OracleParameter(":Remarks",OracleDbType.Varchar2,
					dfEntity.Remarks, ParameterDirection.Input),
                    new OracleParameter(":AuditStatus",OracleDbType.Int32,
					dfEntity.AuditStatus, ParameterDirection.Input),
					new OracleParameter(":AccountID",OracleDbType.Int32,
					userInfo.AccountID, ParameterDirection.Input),
					new OracleParameter(":CreateUserID",OracleDbType.Int32,
					userInfo.UserID, ParameterDirection.Input),
					new OracleParameter(":UpdateUserID",OracleDbType.Int32,
					userInfo.UserID, ParameterDirection.Input)
                };
                iResult=trConn.ExecuteNonQuery(sSqlString.ToString(), inParam);
                // A non-zero CopyId copies every detail row of that existing rule under the new ID
                // in the same transaction. The source rule's status and ValueFlag are not checked.
                // Copied rows keep the source rows' AccountID, BaseAmount and IsEnd, while
                // CreateUserID and UpdateUserID become the current user.
                if(dfEntity.CopyId != 0)
                {
                sSqlString.Clear();
                sSqlString.Append(@"Insert into TP_TAT_AdminDetail
                               (AdministrationID,JobsID,BaseAmount,IsEnd,AccountID,CreateUserID,UpdateUserID)
                               Select :AdministrationID,JobsID,
                                BaseAmount,IsEnd,
                                AccountID,:CreateUserID,:UpdateUserID
                               From TP_TAT_AdminDetail Where AdministrationID = :CopyAdministrationID");

                var copyParam = new OracleParameter[]
                {
                    new OracleParameter(":AdministrationID",OracleDbType.Int32,
                    iAdministrationID, ParameterDirection.Input),
                    new OracleParameter(":CreateUserID",OracleDbType.Int32,
					userInfo.UserID, ParameterDirection.Input),
					new OracleParameter(":UpdateUserID",OracleDbType.Int32,
					userInfo.UserID, ParameterDirection.Input),
                    new OracleParameter(":CopyAdministrationID",OracleDbType.Int32,
                    dfEntity.CopyId, ParameterDirection.Input)
                };
                // Copying zero rows is accepted, and this count plays no part in the outcome
                // below.
                iCopy = trConn.ExecuteNonQuery(sSqlString.ToString(), copyParam);
                }

                // Only the header insert's row count decides the outcome. If it is 0, the rollback
                // also discards any detail rows copied above, and the caller receives NoData.
                if (iResult == 0)
                {
                    trConn.Rollback();
                    trConn.Disconnect();
                    trResult.Status = ServiceResultStatus.NoData;
                    trResult.Message = String.Format(Messages.MSG_CMN_W001, "行政考核策略", "新建");
                }
                else
                {
                    //1.4 Transaction Commit & DB Disconnect & return
                    trConn.Commit();
                    trConn.Disconnect();

                    trResult.Status = ServiceResultStatus.Success;
                    trResult.Message = String.Format(Messages.MSG_CMN_I001, "行政考核策略", "新建");
                }
                return trResult;
            }
            catch (Exception ae)
            {
                if (trConn.ConnState == ConnectionState.Open)
                {
                    trConn.Rollback();
                    trConn.Disconnect();
                }

                trResult.Exception = ae;
                trResult.Status = ServiceResultStatus.Exception;
                return trResult;
            }
        }

        /// <summary>
        /// [DAL]行政考核编辑方法
        /// </summary>
        /// <returns>处理结果</returns>
        public static ServiceResultEntity UpdateAdministration(
            AdministrationEntity dfEntity, SUserInfo userInfo)
        {
            int iResult = 0;
            IDBTransaction trConn = ClsDbFactory.CreateDBTransaction(
                DataBaseType.Oracle, DataManager.ConnectionString);
            var trResult = new ServiceResultEntity();

            try
            {
                //1.1 ConnOpen
                trConn.Connect();

                //1.2 SQL Statement
                var sSqlString = new StringBuilder();
                // Only the descriptive fields and UpdateUserID change. AuditStatus, AccountID and
                // ValueFlag keep their stored values. No validation runs here, so a changed type
                // or begin month is checked only later, when approval is requested.
                sSqlString.Append(@"Update TP_TAT_Administration
                               Set AdministrationName=:AdministrationName,
                                   SalaryType=:SalaryType,
                                   AdministrationType=:AdministrationType,
                                   BeginAccountMonth=:BeginAccountMonth,
                                   Remarks=:Remarks,
                                   UpdateUserID=:UpdateUserID
                             Where AdministrationID=:AdministrationID
                               And OPTimeStamp=:OPTimeStamp");

                var inParam = new OracleParameter[]
                {
                    new OracleParameter(":AdministrationName", OracleDbType.Varchar2,
                    dfEntity.AdministrationName, ParameterDirection.Input),
                    new OracleParameter(":SalaryType",OracleDbType.Int32,
					dfEntity.SalaryType, ParameterDirection.Input),
					new OracleParameter(":AdministrationType",OracleDbType.Int32,
					dfEntity.AdministrationType, ParameterDirection.Input),
                    new OracleParameter(":BeginAccountMonth",OracleDbType.Date,
                    dfEntity.BeginAccountMonthStart, ParameterDirection.Input),
					new OracleParameter(":Remarks",OracleDbType.Varchar2,
					dfEntity.Remarks, ParameterDirection.Input),
					new OracleParameter(":UpdateUserID",OracleDbType.Int32,
					userInfo.UserID, ParameterDirection.Input),
                    new OracleParameter(":AdministrationID",OracleDbType.Int32,
                    dfEntity.AdministrationID, ParameterDirection.Input),
                    new OracleParameter(":OPTimeStamp",OracleDbType.TimeStamp,
					dfEntity.OPTimeStamp, ParameterDirection.Input)
                };
                iResult = trConn.ExecuteNonQuery(sSqlString.ToString(), inParam);
                // Zero rows updated means the rule is missing or was changed by someone else since
                // it was read. The result is ConcurrencyError with a rollback.
                if (iResult == 0)
                {
                    trConn.Rollback();
                    trConn.Disconnect();
                    trResult.Status = ServiceResultStatus.ConcurrencyError;
                    trResult.Message = String.Format(Messages.MSG_CMN_W001, "行政考核策略", "修改");
                }
                else
                {
                    //1.4 Transaction Commit & DB Disconnect & return
                    trConn.Commit();
                    trConn.Disconnect();

                    trResult.Status = ServiceResultStatus.Success;
                    trResult.Message = String.Format(Messages.MSG_CMN_I001, "行政考核策略", "修改");

                }
                return trResult;
            }
            catch (Exception ae)
            {
                if (trConn.ConnState == ConnectionState.Open)
                {
                    trConn.Rollback();
                    trConn.Disconnect();
                }

                trResult.Exception = ae;
                trResult.Status = ServiceResultStatus.Exception;
                return trResult;
            }
        }

        /// <summary>
        /// [DAL]行政考核校验
        /// </summary>
        /// <param name="trConn">内部处理参数:DB事物</param>
        /// <returns>校验通过返回0,开始月不晚于解锁月返回:-999,已存在相同策略返回:-998</returns>
        public static int ValidationAdministration(IDBTransaction trConn,
            AdministrationEntity dfEntity, SUserInfo userInfo)
        {
            // Runs on the caller's already open transaction and never connects, commits or
            // disconnects it. Any database error propagates to the caller, whose catch performs
            // the rollback.
            try
            {
                //1.解锁月校验
                var sSqlString = new StringBuilder();
                // Check 1 returns -999 when any TP_MST_SystemDate row of type 5 has a DateValue on
                // or after the rule's begin month. Because the comparison is >=, a DateValue equal
                // to BeginAccountMonthStart already fails. This check runs first, so -999 wins
                // when both checks would fail.
                sSqlString.Append(@"Select * from TP_MST_SystemDate
                           Where SystemDateType = 5
                           and  DateValue >= :BeginAccountMonth");
                var inParam = new OracleParameter[]
                {
                    new OracleParameter(":BeginAccountMonth",OracleDbType.Date,
                    dfEntity.BeginAccountMonthStart, ParameterDirection.Input),
                };
                DataTable dt = trConn.GetSqlResultToDt(sSqlString.ToString(),inParam);
                if (dt.Rows.Count != 0)
                {
                    return -999;
                }

                //2.已存在相同的薪资类型和策略类型且审批过的策略
                sSqlString.Clear();
                // Check 2 returns -998 only for rules that are approved (AuditStatus 1) and active
                // (ValueFlag 1), on the same account, salary type, rule type and exact begin
                // month. A pending or stopped rule with equal values does not block.
                sSqlString.Append(@"Select * from TP_TAT_Administration
                           Where SalaryType = :SalaryType
                           and AdministrationType=:AdministrationType
                           and BeginAccountMonth = :BeginAccountMonth
                           and AccountID=:AccountID
                           and AuditStatus = 1
                           and ValueFlag = 1");
                var udParam = new OracleParameter[]
                {
                    new OracleParameter(":SalaryType",OracleDbType.Int32,
					dfEntity.SalaryType, ParameterDirection.Input),
					new OracleParameter(":AdministrationType",OracleDbType.Int32,
					dfEntity.AdministrationType, ParameterDirection.Input),
                    new OracleParameter(":BeginAccountMonth",OracleDbType.Date,
                    dfEntity.BeginAccountMonthStart, ParameterDirection.Input),
                    new OracleParameter(":AccountID",OracleDbType.Int32,
					userInfo.AccountID, ParameterDirection.Input)
                };
                DataTable dtOne = trConn.GetSqlResultToDt(sSqlString.ToString(),udParam);
                if (dtOne.Rows.Count != 0)
                {
                    return -998;
                }
                // 0 is returned only when neither query returned a row.
                return 0;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }


        /// <summary>
        /// [DAL]行政考核审核方法
        /// </summary>
        /// <returns>处理结果</returns>
        public static ServiceResultEntity AuditAdministration(
            AdministrationEntity dfEntity, SUserInfo userInfo)
        {
            int iResult = 0;
            IDBTransaction trConn = ClsDbFactory.CreateDBTransaction(
                DataBaseType.Oracle, DataManager.ConnectionString);
            var trResult = new ServiceResultEntity();

            try
            {
                //1.1 ConnOpen
                trConn.Connect();
                //1.2 审批校验
                if (dfEntity.AuditStatus ==
                Convert.ToInt32(AuditStatus.Approved))
                {
                    // The two checks run only when the requested status is Approved. Any other
                    // status, such as a rejection, goes straight to the update.
                    iResult = ValidationAdministration(trConn, dfEntity, userInfo);
                    if (iResult != 0)
                    {
                        // Only reads have run so far, so this rollback discards nothing and just
                        // ends the transaction.
                        trConn.Rollback();
                        trConn.Disconnect();
                        // Validation failures are reported as Warning, with the numeric code copied
                        // into OtherStatus so callers can tell -999 from -998. Any other non-zero
                        // code would leave Message unset.
                        trResult.Status = ServiceResultStatus.Warning;
                        trResult.OtherStatus = iResult;
                        if (iResult == -999)
                        {
                            trResult.Message = "策略开始月不能小于系统结算月!";
                        }
                        else if (iResult == -998)
                        {
                            trResult.Message = "已存在相同开始日期的该类型策略!";
                        }
                        return trResult;
                    }
                }

                //1.3 获取系统操作日期
                DateTime accountMonth = CommonModuleLogic.CommonModuleLogic.GetAccountDate(trConn, userInfo);

                //1.4 SQL Statement
                var sSqlString = new StringBuilder();
                // The OPTimeStamp guard means a rule edited after it was loaded cannot be approved
                // until it is reloaded. Such an attempt returns ConcurrencyError.
                sSqlString.Append(@"Update TP_TAT_Administration
                               Set AuditStatus=:AuditStatus,
                                   Auditor=:Auditor,
                                   AuditlDate=:AuditlDate
                             Where AdministrationID=:AdministrationID
                               And OPTimeStamp=:OPTimeStamp");

                // AuditlDate receives the account date from GetAccountDate rather than the current
                // clock time, and Auditor is set to the current user.
                var inParam = new OracleParameter[]
                {
                    new OracleParameter(":AuditStatus",OracleDbType.Int32,
					dfEntity.AuditStatus, ParameterDirection.Input),
					new OracleParameter(":Auditor",OracleDbType.Int32,
					userInfo.UserID, ParameterDirection.Input),
					new OracleParameter(":AuditlDate",OracleDbType.Date,
					accountMonth, ParameterDirection.Input),
                    new OracleParameter(":AdministrationID",OracleDbType.Int32,
					dfEntity.AdministrationID, ParameterDirection.Input),
                    new OracleParameter(":OPTimeStamp",OracleDbType.TimeStamp,
					dfEntity.OPTimeStamp, ParameterDirection.Input)
                };
                iResult = trConn.ExecuteNonQuery(sSqlString.ToString(), inParam);

                // A zero count here comes from the OPTimeStamp or ID guard, not from validation,
                // which has already returned above when it failed.
                if (iResult == 0)
                {
                    trConn.Rollback();
                    trConn.Disconnect();
                    trResult.Status = ServiceResultStatus.ConcurrencyError;
                    trResult.Message = String.Format(Messages.MSG_CMN_W001, "行政考核策略", "审批");
                }
                else
                {
                    //1.4 Transaction Commit & DB Disconnect & return
                    trConn.Commit();
                    trConn.Disconnect();

                    trResult.Status = ServiceResultStatus.Success;
                    trResult.Message = String.Format(Messages.MSG_CMN_I001, "行政考核策略", "审批");
                }
                return trResult;
            }
            catch (Exception ae)
            {
                if (trConn.ConnState == ConnectionState.Open)
                {
                    trConn.Rollback();
                    trConn.Disconnect();
                }

                trResult.Exception = ae;
                trResult.Status = ServiceResultStatus.Exception;
                return trResult;
            }
        }


        /// <summary>
        /// [DAL]行政考核停用
        /// </summary>
        /// <returns>处理结果</returns>
        public static ServiceResultEntity StopAdministration(
            AdministrationEntity dfEntity, SUserInfo userInfo)
        {
            int iResult = 0;
            IDBTransaction trConn = ClsDbFactory.CreateDBTransaction(
                DataBaseType.Oracle, DataManager.ConnectionString);
            var trResult = new ServiceResultEntity();

            try
            {
                //1.1 ConnOpen
                trConn.Connect();
                DateTime accountMonth = CommonModuleLogic.CommonModuleLogic.GetAccountDate(trConn, userInfo);
                var sSqlString = new StringBuilder();
                // Uses the same pattern as StopProgress: the header's ValueFlag is cleared under
                // the OPTimeStamp guard, and then its detail rows are deleted in the same
                // transaction.
                sSqlString.Append(@"Update TP_TAT_Administration
                               Set ValueFlag = 0
                             Where AdministrationID=:AdministrationID
                               And OPTimeStamp=:OPTimeStamp");
                var udpParam = new OracleParameter[]
                {
                    new OracleParameter(":AdministrationID",OracleDbType.Int32,
                    dfEntity.AdministrationID, ParameterDirection.Input),
                     new OracleParameter(":OPTimeStamp",OracleDbType.TimeStamp,
                    dfEntity.OPTimeStamp, ParameterDirection.Input)
                };
                iResult = trConn.ExecuteNonQuery(sSqlString.ToString(), udpParam);
                // A timestamp or ID mismatch stops here with ConcurrencyError, before any detail rows are
                // deleted.
                if (iResult == 0)
                {
                    trConn.Rollback();
                    trConn.Disconnect();

                    trResult.Status = ServiceResultStatus.ConcurrencyError;
                    trResult.Message = String.Format(Messages.MSG_CMN_W001, "行政考核策略", "停用");
                    return trResult;
                }

                sSqlString.Clear();
                // The detail rows are removed only after the header update succeeded. Zero deleted
                // rows is still reported as Success.
                sSqlString.Append(@"Delete from TP_TAT_AdminDetail
                               Where AdministrationID = :AdministrationID");
                var udParam = new OracleParameter[]
                {
                    new OracleParameter(":AdministrationID",OracleDbType.Int32,
                    dfEntity.AdministrationID, ParameterDirection.Input)
                };
                iResult += trConn.ExecuteNonQuery(sSqlString.ToString(), udParam);

                //1.4 Transaction Commit & DB Disconnect & return
                trConn.Commit();
                trConn.Disconnect();

                // Success means the header was flagged, whatever number of detail rows was
                // removed.
                trResult.Status = ServiceResultStatus.Success;
                trResult.Message = String.Format(Messages.MSG_CMN_I001, "行政考核策略", "停用");
                return trResult;
            }
            catch (Exception ae)
            {
                if (trConn.ConnState == ConnectionState.Open)
                {
                    trConn.Rollback();
                    trConn.Disconnect();
                }

                trResult.Exception = ae;
                trResult.Status = ServiceResultStatus.Exception;
                return trResult;
            }
        }
    }
}
