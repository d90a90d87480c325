/*
 * Writes the quality assessment detail grids from a two-table DataSet according to each row's
 * RowState: process steps in one table and their goods rows in the other. It also creates, edits,
 * validates and audits progress assessment strategies in TP_TAT_Progress. Four of the five public
 * methods create their own IDBTransaction, connect, run named-parameter Oracle statements, then
 * commit or roll back and disconnect before returning a ServiceResultEntity. ValidationProgress
 * instead runs on a transaction the caller already opened and returns a numeric code, and
 * AuditProgress calls it before an approval. UpdateProgress and AuditProgress match on
 * OPTimeStamp, so a row changed since it was read yields ConcurrencyError rather than being
 * overwritten.
 */
using System;
using System.Data;
using System.Linq;
using System.Text;
using Brisalin.LANLEVO.PRD.Basics.BaseResources;
using Brisalin.LANLEVO.PRD.Basics.DataAccess;
using System.Data.Common;
using Brisalin.LANLEVO.PRD.Service.DataModels;
using Brisalin.LANLEVO.PRD.Service.CommonModuleLogic;
using Brisalin.LANLEVO.PRD.WCF.DataModels;
using Oracle.DataAccess.Client;
using Constant = Brisalin.LANLEVO.PRD.Basics.BaseResources.Constant;

namespace Brisalin.LANLEVO.PRD.Service.TATModuleLogic
{
    /// <summary>
    /// Data access for quality assessment details and progress assessment strategies. Each public
    /// method opens its own Oracle transaction, reports through ServiceResultEntity, and never lets
    /// an exception escape.
    /// </summary>
    public partial class TATModuleLogicDAL
    {
        #region 考核指标详细
        /// <summary>
        /// 保存考核指标详细信息
        /// </summary>
        public static ServiceResultEntity EditQualityDetail(int QualityID, DataSet dsSourse, SUserInfo userInfo)
        {
            // intNum only adds up affected row counts. Success does not depend on it, so a save
            // that changes nothing still reports Success.
            int intNum = 0;
            // The transaction object is created before the try so that the catch block can still
            // reach it to test its connection state and roll back.
            IDBTransaction tr = ClsDbFactory.CreateDBTransaction(DataBaseType.Oracle, DataManager.ConnectionString);
            ServiceResultEntity result = new ServiceResultEntity();
            try
            {
                // Every statement below goes through tr, so all of them share the connection
                // opened here and are committed or rolled back together.
                tr.Connect();
                // One builder is reused for every statement. Each branch calls Clear before
                // Append, otherwise the new SQL would be added to the end of the previous
                // statement's text.
                StringBuilder strSql = new StringBuilder();
                //加工明细表
                DataTable dtGoods = dsSourse.Tables[1];
                // Goods rows (table 1) are saved before process rows (table 0). A deleted step
                // then removes its goods rows afterwards, including any just inserted or updated
                // for that step in the same call.
                foreach (DataRow drGoods in dtGoods.Rows)
                {
                    // Rows in Unchanged or Detached state match no branch and are not written.
                    if (DataRowState.Added == drGoods.RowState)
                    {
                        // Added goods rows with no GoodsID are skipped without an error or a
                        // count, so blank grid lines never reach the database.
                        if (drGoods["GoodsID"] == DBNull.Value)
                        {
                            // The continue moves on to the next goods row only; the rest of the
                            // table is still processed.
                            continue;
                        }
                        strSql.Clear();
                        // QualityID is bound from the method argument, not from the row, so every
                        // goods row is filed under the QualityID passed in, whatever the row's own
                        // column holds. AccountID comes from userInfo, and CreateUserID and
                        // UpdateUserID are both set to the current user.
                        strSql.Append(@"Insert into TP_TAT_QualityGoodsDetail(QualityID,JobsID,GoodsID,
                                        ComplianceRate,IncrementSeed,IncrementAmount,
                                            AccountID,CreateUserID,UpdateUserID)
                                       Values(:QualityID,:JobsID,:GoodsID,
                                            :ComplianceRate,:IncrementSeed,:IncrementAmount,
                                            :AccountID,:CreateUserID,:UpdateUserID)");
                        // The insert binds the values by name with the ":" prefix, so the order of
                        // the parameter list need not match the column list. The update below
                        // lists its parameters in a different order for the same reason.
                        intNum += tr.ExecuteNonQuery(strSql.ToString(),
                            new OracleParameter(":QualityID", OracleDbType.Int32, QualityID, ParameterDirection.Input),
                            new OracleParameter(":JobsID", OracleDbType.Int32, drGoods["JobsId"], ParameterDirection.Input),
                            new OracleParameter(":GoodsID", OracleDbType.Int32, drGoods["GoodsID"], ParameterDirection.Input),
                            new OracleParameter(":ComplianceRate", OracleDbType.Double, drGoods["ComplianceRate"], ParameterDirection.Input),
                            new OracleParameter(":IncrementSeed", OracleDbType.Double, drGoods["IncrementSeed"], ParameterDirection.Input),
                            new OracleParameter(":IncrementAmount", OracleDbType.Double, drGoods["IncrementAmount"], ParameterDirection.Input),

                            new OracleParameter(":AccountID", OracleDbType.Int32, userInfo.AccountID, ParameterDirection.Input),
                            new OracleParameter(":CreateUserID", OracleDbType.Int32, userInfo.UserID, ParameterDirection.Input),
                            new OracleParameter(":UpdateUserID", OracleDbType.Int32, userInfo.UserID, ParameterDirection.Input)
                            );
                    }
                    else if (DataRowState.Modified == drGoods.RowState)
                    {
                        strSql.Clear();

                        // A modified goods row is matched by its current QualityID, JobsID and
                        // GoodsID. If the key columns themselves were edited, no row matches and
                        // nothing changes, because only the three amounts and UpdateUserID are
                        // set.
                        strSql.Append(@"Update TP_TAT_QualityGoodsDetail
                                       Set ComplianceRate = :ComplianceRate,
                                           IncrementSeed = :IncrementSeed,
                                           IncrementAmount = :IncrementAmount,
                                           UpdateUserID = :UpdateUserID
                                       Where QualityID = :QualityID and JobsID = :JobsID and  GoodsID = :GoodsID");
                        // The row is read as "JobsId" while the SQL column is JobsID. DataRow
                        // lookup by name falls back to a case-insensitive match when there is no
                        // exact one, so this spelling still finds the column.
                        intNum += tr.ExecuteNonQuery(strSql.ToString(),
                            new OracleParameter(":ComplianceRate", OracleDbType.Double, drGoods["ComplianceRate"], ParameterDirection.Input),
                            new OracleParameter(":IncrementSeed", OracleDbType.Double, drGoods["IncrementSeed"], ParameterDirection.Input),
                            new OracleParameter(":IncrementAmount", OracleDbType.Double, drGoods["IncrementAmount"], ParameterDirection.Input),

                            new OracleParameter(":UpdateUserID", OracleDbType.Int32, userInfo.UserID, ParameterDirection.Input),
                            new OracleParameter(":QualityID", OracleDbType.Int32, QualityID, ParameterDirection.Input),
                            new OracleParameter(":GoodsID", OracleDbType.Int32, drGoods["GoodsID"], ParameterDirection.Input),
                            new OracleParameter(":JobsID", OracleDbType.Int32, drGoods["JobsId"], ParameterDirection.Input)
                            );
                    }
                    else if (DataRowState.Deleted == drGoods.RowState)
                    {
                        // Deleted goods rows are removed by the same three-part key that updates
                        // match on. A row that was added and then deleted before AcceptChanges
                        // leaves the Rows collection entirely, so no SQL runs for it.
                        strSql.Clear();
                        // Deleted rows expose only their original values, so the key columns are
                        // read with DataRowVersion.Original; reading the current version of a
                        // deleted row throws.
                        strSql.Append(@"Delete From TP_TAT_QualityGoodsDetail
                                       Where QualityID = :QualityID
                                       and GoodsID = :GoodsID
                                       and JobsID = :JobsID
                                       ");
                        intNum += tr.ExecuteNonQuery(strSql.ToString(),
                            new OracleParameter(":QualityID", OracleDbType.Int32, QualityID, ParameterDirection.Input),
                            new OracleParameter(":GoodsID", OracleDbType.Int32, drGoods["GoodsID", DataRowVersion.Original], ParameterDirection.Input),
                            new OracleParameter(":JobsID", OracleDbType.Int32, drGoods["JobsId", DataRowVersion.Original], ParameterDirection.Input)
                            );
                    }
                }

                //工序明细表
                DataTable dtProc = dsSourse.Tables[0];
                // Tables[0] holds the process steps. A DataSet with fewer than two tables has
                // already thrown at Tables[1] above, before any write, and ends in the catch with
                // Exception status.
                foreach (DataRow drProc in dtProc.Rows)
                {
                    // Process rows use the same state dispatch as goods rows: Added inserts,
                    // Modified updates, Deleted removes, and any other state is left alone.
                    if (DataRowState.Added == drProc.RowState)
                    {
                        // Added process rows with no JobsId are skipped the same way, since JobsID
                        // is part of the key used by the update and delete statements.
                        if (drProc["JobsId"] == DBNull.Value)
                        {
                            continue;
                        }

                        // A null BaseAmount or IsEnd is written back into the row as 0 before
                        // binding. The database therefore gets 0 rather than NULL, and the
                        // caller's DataRow keeps the 0.
                        if (drProc["BaseAmount"] == DBNull.Value)
                        {
                            // Example: a new step row with JobsId 7, an empty BaseAmount and IsEnd
                            // 1 is inserted as QualityID, 7, 0, 1, plus the account and user
                            // columns.
                            drProc["BaseAmount"] = 0;
                        }
                        if (drProc["IsEnd"] == DBNull.Value)
                        {
                            drProc["IsEnd"] = 0;
                        }
                        strSql.Clear();
                        // Only JobsID, BaseAmount and IsEnd come from the row. QualityID is the
                        // method argument, and AccountID, CreateUserID and UpdateUserID come from
                        // userInfo, as with goods rows.
                        strSql.Append(@"Insert into TP_TAT_QualityDetail(QualityID,JobsID,BaseAmount,
                                            IsEnd,AccountID,CreateUserID,UpdateUserID)
                                       Values(:QualityID,:JobsID,:BaseAmount,
                                            :IsEnd,:AccountID,:CreateUserID,:UpdateUserID)");
                        intNum += tr.ExecuteNonQuery(strSql.ToString(),
                            new OracleParameter(":QualityID", OracleDbType.Int32, QualityID, ParameterDirection.Input),
                            new OracleParameter(":JobsID", OracleDbType.Int32, drProc["JobsId"], ParameterDirection.Input),
                            new OracleParameter(":BaseAmount", OracleDbType.Double, drProc["BaseAmount"], ParameterDirection.Input),
                            new OracleParameter(":IsEnd", OracleDbType.Int32, drProc["IsEnd"], ParameterDirection.Input),

                            new OracleParameter(":AccountID", OracleDbType.Int32, userInfo.AccountID, ParameterDirection.Input),
                            new OracleParameter(":CreateUserID", OracleDbType.Int32, userInfo.UserID, ParameterDirection.Input),
                            new OracleParameter(":UpdateUserID", OracleDbType.Int32, userInfo.UserID, ParameterDirection.Input)
                            );
                    }
                    else if (DataRowState.Modified == drProc.RowState)
                    {
                        // Modified rows get the same null-to-0 defaults as added rows, so clearing
                        // a cell in an edit stores 0 and not NULL.
                        if (drProc["BaseAmount"] == DBNull.Value)
                        {
                            drProc["BaseAmount"] = 0;
                        }
                        if (drProc["IsEnd"] == DBNull.Value)
                        {
                            drProc["IsEnd"] = 0;
                        }
                        strSql.Clear();
                        // The step is found by QualityID and its current JobsId. BaseAmount and
                        // IsEnd are the only values from the row that are written.
                        strSql.Append(@"Update TP_TAT_QualityDetail
                                       Set BaseAmount = :BaseAmount,
                                           IsEnd = :IsEnd,
                                           UpdateUserID = :UpdateUserID
                                       Where QualityID = :QualityID and JobsID = :JobsID ");
                        intNum += tr.ExecuteNonQuery(strSql.ToString(),
                            new OracleParameter(":BaseAmount", OracleDbType.Double, drProc["BaseAmount"], ParameterDirection.Input),
                            new OracleParameter(":IsEnd", OracleDbType.Int32, drProc["IsEnd"], ParameterDirection.Input),

                            new OracleParameter(":UpdateUserID", OracleDbType.Int32, userInfo.UserID, ParameterDirection.Input),
                            new OracleParameter(":QualityID", OracleDbType.Int32, QualityID, ParameterDirection.Input),
                            new OracleParameter(":JobsID", OracleDbType.Int32, drProc["JobsId"], ParameterDirection.Input)
                            );
                    }
                    else if (DataRowState.Deleted == drProc.RowState)
                    {
                        // A deleted step's key is read from its original version. The same JobsId
                        // value is then used for both the step row and its goods rows.
                        strSql.Clear();
                        strSql.Append(@"Delete From TP_TAT_QualityDetail
                                       Where QualityID = :QualityID 
                                       and JobsID = :JobsID");
                        // Deleting a process step also deletes every product detail under the same
                        // QualityID and JobsID, so no goods rows are left pointing at a step that
                        // no longer exists.
                        intNum += tr.ExecuteNonQuery(strSql.ToString(),
                            new OracleParameter(":QualityID", OracleDbType.Int32, QualityID, ParameterDirection.Input),
                            new OracleParameter(":JobsID", OracleDbType.Int32, drProc["JobsId", DataRowVersion.Original], ParameterDirection.Input)
                            );
                        // The goods delete runs after the step delete in the same transaction. An
                        // exception in either one sends control to the catch, which rolls back the
                        // whole save.
                        strSql.Clear();
                        strSql.Append(@"Delete From TP_TAT_QualityGoodsDetail
                                       Where QualityID = :QualityID 
                                       and JobsID = :JobsID");
                        intNum += tr.ExecuteNonQuery(strSql.ToString(),
                            new OracleParameter(":QualityID", OracleDbType.Int32, QualityID, ParameterDirection.Input),
                            new OracleParameter(":JobsID", OracleDbType.Int32, drProc["JobsId", DataRowVersion.Original], ParameterDirection.Input)
                            );
                    }
                }

                // Every insert, update and delete above runs in one transaction. A failure in any
                // row rolls back the whole save, and nothing is partly stored.
                tr.Commit();
                // Disconnect follows Commit so the connection is released only after the changes
                // are stored.
                tr.Disconnect();

                // The message template gets two format arguments: the entity label and the action
                // label, both Chinese text shown to the user.
                result.Status = Constant.ServiceResultStatus.Success;
                result.Message = string.Format(Messages.MSG_CMN_I001, "质量考核明细", "保存");
                return result;
            }
            catch (Exception ex)
            {
                // Rollback is attempted only if the connection opened. If Connect itself failed,
                // the exception is still returned in the result instead of being thrown.
                if (tr.ConnState == ConnectionState.Open)
                {
                    // Rollback undoes every statement already run for this save, including the
                    // rows processed before the one that failed.
                    tr.Rollback();
                    tr.Disconnect();
                }
                // On this path Message is left unset, so callers read the cause from Exception.
                result.Exception = ex;
                result.Status = Constant.ServiceResultStatus.Exception;
                return result;
            }
        }
        #endregion

        #region 进度考核

        /// <summary>
        /// 添加进度考核策略
        /// </summary>
        public static ServiceResultEntity AddProgress(ProgressEntity dfEntity, SUserInfo userInfo)
        {
            // intNum holds the header insert count, and that count alone decides between commit
            // and rollback.
            int intNum = 0;
            int copyNum = 0;
            IDBTransaction tr = ClsDbFactory.CreateDBTransaction(DataBaseType.Oracle, DataManager.ConnectionString);
            ServiceResultEntity result = new ServiceResultEntity();
            try
            {
                // An ID drawn from an Oracle sequence is consumed even if the save later rolls
                // back, so gaps in ProgressID are expected.
                tr.Connect();

                StringBuilder strSql = new StringBuilder();
                strSql.Clear();
                // The ID is taken from the sequence before the insert, so the detail copy below
                // can use it in the same transaction.
                strSql.Append(@"select seq_tat_progress_progressid.nextval from dual");
                // GetSqlResultToStr returns the value as text and Convert.ToInt32 parses it. A
                // value above Int32.MaxValue throws OverflowException, which the catch reports as
                // Exception status.
                int intProgressID = Convert.ToInt32(tr.GetSqlResultToStr(strSql.ToString()));

                strSql.Clear();
                // ProgressID is supplied explicitly from the sequence rather than read back after
                // the insert. AuditStatus is taken from the entity as given, so the caller sets
                // the initial status.
                strSql.Append(@"Insert into TP_TAT_Progress
                               (ProgressID,ProgressName,
                               SalaryType,
                               BeginAccountMonth,Remarks,
                               AuditStatus,AccountID,
                               CreateUserID,UpdateUserID)
                               Values
                               (:ProgressID,:ProgressName,
                                :SalaryType,:BeginAccountMonth,:Remarks,
                                :AuditStatus,:AccountID,:CreateUserID,:UpdateUserID)");
                // The begin month is bound from BeginAccountMonthStart as an Oracle Date.
                // ValidationProgress later compares this same property against the stored system
                // dates.
                intNum = tr.ExecuteNonQuery(strSql.ToString(),
                    new OracleParameter(":ProgressID", OracleDbType.Int32, intProgressID, ParameterDirection.Input),
                    new OracleParameter(":ProgressName", OracleDbType.Varchar2, dfEntity.ProgressName, ParameterDirection.Input),
                    new OracleParameter(":SalaryType", OracleDbType.Int32, dfEntity.SalaryType, ParameterDirection.Input),

                    new OracleParameter(":BeginAccountMonth", OracleDbType.Date, dfEntity.BeginAccountMonthStart, ParameterDirection.Input),
                    new OracleParameter(":Remarks", OracleDbType.Varchar2, dfEntity.Remarks, ParameterDirection.Input),

                    new OracleParameter(":AuditStatus", OracleDbType.Int32, dfEntity.AuditStatus, ParameterDirection.Input),
                    new OracleParameter(":AccountID", OracleDbType.Int32, userInfo.AccountID, ParameterDirection.Input),
                    new OracleParameter(":CreateUserID", OracleDbType.Int32, userInfo.UserID, ParameterDirection.Input),
                    new OracleParameter(":UpdateUserID", OracleDbType.Int32, userInfo.UserID, ParameterDirection.Input)
                    );

                // A CopyId of 0 means start with no details. Copying from an ID that has no
                // details inserts 0 rows and is not treated as a failure.
                if (dfEntity.CopyId != 0)
                {
                    strSql.Clear();
                    // INSERT ... SELECT copies every detail row of the source strategy in one
                    // statement. JobsID, BaseAmount and IsEnd are copied, ProgressID becomes the
                    // new ID, the user columns become the current user, and AccountID keeps the
                    // source row's value. Example: copying strategy 12, which has 3 details, under
                    // new ID 40 adds 3 rows with ProgressID 40.
                    strSql.Append(@"Insert into TP_TAT_ProgressDetail
                               (ProgressID,JobsID,BaseAmount,IsEnd,AccountID,CreateUserID,UpdateUserID)
                               Select :ProgressID,JobsID,
                                BaseAmount,IsEnd,
                                AccountID,:CreateUserID,:UpdateUserID
                               From TP_TAT_ProgressDetail Where ProgressID = :CopyProgressID");
                    // The copy runs before the commit, so an exception here rolls back the header
                    // insert as well.
                    copyNum = tr.ExecuteNonQuery(strSql.ToString(),
                        new OracleParameter(":ProgressID", OracleDbType.Int32, intProgressID, ParameterDirection.Input),
                        new OracleParameter(":CreateUserID", OracleDbType.Int32, userInfo.UserID, ParameterDirection.Input),
                        new OracleParameter(":UpdateUserID", OracleDbType.Int32, userInfo.UserID, ParameterDirection.Input),
                        new OracleParameter(":CopyProgressID", OracleDbType.Int32, dfEntity.CopyId, ParameterDirection.Input)
                        );
                }

                // Only the header insert count decides success; copyNum does not affect commit or
                // rollback.
                if (intNum == 0)
                {
                    // This rollback also discards any rows the copy inserted, since both
                    // statements ran in this transaction.
                    tr.Rollback();
                    tr.Disconnect();

                    // NoData with the W001 message tells the caller that nothing was created.
                    result.Status = Constant.ServiceResultStatus.NoData;
                    result.Message = string.Format(Messages.MSG_CMN_W001, "进度考核策略", "新建");
                }
                else
                {
                    // Commit stores the header and the copied details together.
                    tr.Commit();
                    tr.Disconnect();

                    result.Status = Constant.ServiceResultStatus.Success;
                    result.Message = string.Format(Messages.MSG_CMN_I001, "进度考核策略", "新建");
                }

                return result;
            }
            catch (Exception ex)
            {
                if (tr.ConnState == ConnectionState.Open)
                {
                    tr.Rollback();
                    tr.Disconnect();
                }
                result.Exception = ex;
                result.Status = Constant.ServiceResultStatus.Exception;
                return result;
            }
        }

        /// <summary>
        /// 修改进度考核策略
        /// </summary>
        public static ServiceResultEntity UpdateProgress(ProgressEntity dfEntity, SUserInfo userInfo)
        {
            int intNum = 0;
            IDBTransaction tr = ClsDbFactory.CreateDBTransaction(DataBaseType.Oracle, DataManager.ConnectionString);
            ServiceResultEntity result = new ServiceResultEntity();
            try
            {
                tr.Connect();

                StringBuilder strSql = new StringBuilder();

                // AuditStatus, AccountID and the detail rows are not touched. Only the four
                // descriptive fields and UpdateUserID change.
                strSql.Append(@"Update TP_TAT_Progress
                               Set ProgressName=:ProgressName,
                                   SalaryType=:SalaryType,
                                   BeginAccountMonth=:BeginAccountMonth,
                                   Remarks=:Remarks,
                                   UpdateUserID=:UpdateUserID
                             Where ProgressID=:ProgressID
                               And OPTimeStamp=:OPTimeStamp");
                // OPTimeStamp must equal the stored value exactly, so the caller has to pass the
                // timestamp it read with the row. Any other value matches nothing.
                intNum = tr.ExecuteNonQuery(strSql.ToString(),
                    new OracleParameter(":ProgressName", OracleDbType.Varchar2, dfEntity.ProgressName, ParameterDirection.Input),
                    new OracleParameter(":SalaryType", OracleDbType.Int32, dfEntity.SalaryType, ParameterDirection.Input),

                    new OracleParameter(":BeginAccountMonth", OracleDbType.Date, dfEntity.BeginAccountMonthStart, ParameterDirection.Input),
                    new OracleParameter(":Remarks", OracleDbType.Varchar2, dfEntity.Remarks, ParameterDirection.Input),

                    new OracleParameter(":UpdateUserID", OracleDbType.Int32, userInfo.UserID, ParameterDirection.Input),
                    new OracleParameter(":ProgressID", OracleDbType.Int32, dfEntity.ProgressID, ParameterDirection.Input),
                    new OracleParameter(":OPTimeStamp", OracleDbType.TimeStamp, dfEntity.OPTimeStamp, ParameterDirection.Input)
                    );
                // A zero count covers both a ProgressID that no longer exists and a timestamp that
                // no longer matches. Both cases report ConcurrencyError with the W001 message.
                if (intNum == 0)
                {
                    // Rollback is issued even though nothing changed, so the transaction is ended
                    // before disconnecting.
                    tr.Rollback();
                    tr.Disconnect();

                    result.Status = Constant.ServiceResultStatus.ConcurrencyError;
                    result.Message = string.Format(Messages.MSG_CMN_W001, "进度考核信息", "修改");
                }
                else
                {
                    tr.Commit();
                    tr.Disconnect();

                    result.Status = Constant.ServiceResultStatus.Success;
                    result.Message = string.Format(Messages.MSG_CMN_I001, "进度考核信息", "修改");
                }
                return result;

            }
            catch (Exception ex)
            {
                if (tr.ConnState == ConnectionState.Open)
                {
                    tr.Rollback();
                    tr.Disconnect();
                }
                result.Exception = ex;
                result.Status = Constant.ServiceResultStatus.Exception;
                return result;
            }
        }

        /// <summary>
        /// 验证策略
        /// </summary>
        public static int ValidationProgress(IDBTransaction trConn, ProgressEntity dfEntity, SUserInfo userInfo)
        {
            // The method neither connects nor disconnects. trConn must already be open, and the
            // caller decides whether to commit or roll back.
            try
            {
                StringBuilder strSql = new StringBuilder();
                // Only rows with SystemDateType 5 are checked. Every column is fetched, but only
                // the row count is used. A start month later than every stored DateValue passes
                // this check.
                strSql.Append(@"Select * from TP_MST_SystemDate
                           Where SystemDateType = 5
                           and  DateValue >= :BeginAccountMonth");
                DataTable dtAcctMonth = trConn.GetSqlResultToDt(strSql.ToString(),
                             new OracleParameter(":BeginAccountMonth", OracleDbType.Date, dfEntity.BeginAccountMonthStart, ParameterDirection.Input)
                             );
                // Any matching row blocks the strategy. For example, with a settled month stored
                // as March and a requested start in February or March, the result is -999.
                if (dtAcctMonth.Rows.Count != 0)
                {
                    return -999;
                }

                strSql.Clear();
                // The second check looks for a strategy with the same SalaryType, the exact same
                // BeginAccountMonth and the same account, with AuditStatus 1 and ValueFlag 1.
                // Strategies in other states, other accounts or other months do not block.
                strSql.Append(@"Select * from TP_TAT_Progress
                           Where SalaryType = :SalaryType
                           and BeginAccountMonth = :BeginAccountMonth
                           and AccountID=:AccountID
                           and AuditStatus = 1
                           and ValueFlag = 1");
                DataTable dtPro = trConn.GetSqlResultToDt(strSql.ToString(),
                            new OracleParameter(":SalaryType", OracleDbType.Int32, dfEntity.SalaryType, ParameterDirection.Input),
                            new OracleParameter(":BeginAccountMonth", OracleDbType.Date, dfEntity.BeginAccountMonthStart, ParameterDirection.Input),
                            new OracleParameter(":AccountID", OracleDbType.Int32, userInfo.AccountID, ParameterDirection.Input)
                            );
                // The checks run in order, so when both would fail the caller gets -999 and never
                // -998.
                if (dtPro.Rows.Count != 0)
                {
                    return -998;
                }

                // A result of 0 means both checks passed. AuditProgress treats any non-zero value
                // as a rule failure.
                return 0;
            }
            catch (Exception ex)
            {
                // Rethrowing with "throw ex" resets the stack trace. The caller's catch then rolls
                // back the shared transaction.
                throw ex;
            }
        }

        /// <summary>
        /// 进度考核信息的审核
        /// </summary>
        public static ServiceResultEntity AuditProgress(ProgressEntity dfEntity, SUserInfo userInfo)
        {
            int intNum = 0;
            IDBTransaction tr = ClsDbFactory.CreateDBTransaction(DataBaseType.Oracle, DataManager.ConnectionString);
            ServiceResultEntity result = new ServiceResultEntity();
            try
            {
                // Connect must come before validation, because ValidationProgress reads through
                // this same transaction.
                tr.Connect();

                // Rule violations come back as Warning, with the -999 or -998 code in OtherStatus
                // and a fixed message for the screen.
                if (dfEntity.AuditStatus == Convert.ToInt32(Constant.AuditStatus.Approved))
                {
                    // Validation runs only when the requested status is Approved. Any other status
                    // goes straight to the update with no checks.
                    intNum = ValidationProgress(tr, dfEntity, userInfo);
                    if (intNum != 0)
                    {
                        // Nothing has been written yet. The rollback ends the transaction so that
                        // the connection can be released.
                        tr.Rollback();
                        tr.Disconnect();

                        result.Status = Constant.ServiceResultStatus.Warning;
                        result.OtherStatus = intNum;
                        // ValidationProgress returns only 0, -999 or -998 or throws, so one of
                        // these two messages is always set on this path.
                        if (intNum == -999)
                        {
                            result.Message = "策略开始月不能小于系统结算月!";
                        }
                        else if (intNum == -998)
                        {
                            result.Message = "已存在相同开始日期的该类型策略!";
                        }
                        return result;
                    }
                }
                // The audit date is the account date from GetAccountDate, read inside the same
                // transaction, rather than the server clock.
                DateTime AccountDate = CommonModuleLogic.CommonModuleLogic.GetAccountDate(tr, userInfo);
                StringBuilder strSql = new StringBuilder();
                // The same OPTimeStamp match as in UpdateProgress applies here, so an audit of a
                // row edited since it was read changes nothing. Auditor records the current user's
                // ID.
                strSql.Append(@"Update TP_TAT_Progress
                               Set AuditStatus=:AuditStatus,
                                   Auditor=:Auditor,
                                   AuditlDate=:AuditlDate
                             Where ProgressID=:ProgressID
                               And OPTimeStamp=:OPTimeStamp");
                // intNum is reused here. The validation result, which is 0 at this point, is
                // overwritten by the updated row count.
                intNum = tr.ExecuteNonQuery(strSql.ToString(),
                    new OracleParameter(":AuditStatus", OracleDbType.Int32, dfEntity.AuditStatus, ParameterDirection.Input),
                    new OracleParameter(":Auditor", OracleDbType.Int32, userInfo.UserID, ParameterDirection.Input),
                    new OracleParameter(":AuditlDate", OracleDbType.Date, AccountDate, ParameterDirection.Input),

                    new OracleParameter(":ProgressID", OracleDbType.Int32, dfEntity.ProgressID, ParameterDirection.Input),
                    new OracleParameter(":OPTimeStamp", OracleDbType.TimeStamp, dfEntity.OPTimeStamp, ParameterDirection.Input)
                    );
                // A zero count reports ConcurrencyError with the W001 message. The update is the
                // only write in this method, so nothing else needs undoing.
                if (intNum == 0)
                {
                    tr.Rollback();
                    tr.Disconnect();

                    result.Status = Constant.ServiceResultStatus.ConcurrencyError;
                    result.Message = string.Format(Messages.MSG_CMN_W001, "进度考核策略", "审批");
                }
                else
                {
                    // Commit stores the new status, auditor and audit date together.
                    tr.Commit();
                    tr.Disconnect();

                    result.Status = Constant.ServiceResultStatus.Success;
                    result.Message = string.Format(Messages.MSG_CMN_I001, "进度考核策略", "审批");
                }
                return result;

            }
            catch (Exception ex)
            {
                if (tr.ConnState == ConnectionState.Open)
                {
                    tr.Rollback();
                    tr.Disconnect();
                }
                result.Exception = ex;
                result.Status = Constant.ServiceResultStatus.Exception;
                return result;
            }
        }
        #endregion


    }
}
