/*
 * Creates, edits, approves and stops wage strategies stored in TP_TAT_Wages, along with their
 * per-job rows in TP_TAT_WagesDetail and per-goods rows in TP_TAT_WagesGoodsDetail, all through
 * Oracle. AddWages, EditWages, AuditWages and StopWages each open their own transaction, run their
 * statements, then commit or roll back, and report the outcome as a ServiceResultEntity instead of
 * throwing. AddWages and EditWages pass their open transaction to EditWagesDetail, so master and
 * detail changes commit or roll back together. AuditWages runs ValidationWages inside its
 * transaction before approving. Edits, approvals and stops put OPTimeStamp in the WHERE clause, so
 * zero affected rows means the stored stamp no longer matches the one the caller read.
 */
using System;
using System.Linq;
using System.Text;
using System.Data;

using Oracle.DataAccess.Client;

using Brisalin.LANLEVO.PRD.Basics.DataAccess;

using Brisalin.LANLEVO.PRD.Service.DataModels;
using Brisalin.LANLEVO.PRD.Basics.BaseResources;
using Brisalin.LANLEVO.PRD.Basics.BaseResources.Constant;
using Brisalin.LANLEVO.PRD.WCF.DataModels;
using Brisalin.LANLEVO.PRD.Service.CommonModuleLogic;

namespace Brisalin.LANLEVO.PRD.Service.TATModuleLogic
{
    public partial class TATModuleLogicDAL
    {
        #region TATModuleLogic

        #region 工价策略

        #region AddWages(新建工价策略)
        /// <summary>
        /// 新建工价策略
        /// </summary>
        public static ServiceResultEntity AddWages(WagesEntity wagesEntity, DataSet dsDetail, SUserInfo userInfo)
        {            
            // Row count of the master insert. Only this value decides between commit and rollback
            // below.
            int result = 0;
            int resultDetail = 0;

            // The transaction object is created before the try so the catch block can still reach
            // it to roll back.
            IDBTransaction oracleTrConn = ClsDbFactory.CreateDBTransaction(DataBaseType.Oracle, DataManager.ConnectionString);

            ServiceResultEntity serviceResult = new ServiceResultEntity();
            
            try
            {
                oracleTrConn.Connect();

                #region 更新工价主表

                StringBuilder strSql = new StringBuilder();
                strSql.Clear();
                // The new key is taken from the sequence before the insert so the same value can
                // key the master row and every detail row written in this transaction.
                // Convert.ToInt32 throws on a value beyond Int32 range, which ends in the catch
                // and a rollback.
                strSql.Append("select SEQ_TAT_Wages_WagesID.nextval from dual");
                int WagesID = Convert.ToInt32(oracleTrConn.GetSqlResultToStr(strSql.ToString(), null));

                strSql.Clear();
                strSql.Append(@"Insert into TP_TAT_Wages
                               (WagesID,WagesName,SalaryType,BeginAccountMonth,Remarks,
                                AuditStatus,AccountID,CreateUserID,UpdateUserID)
                               Values
                               (:WagesID,:WagesName,:SalaryType,:BeginAccountMonth,:Remarks,
                                :AuditStatus,:AccountID,:CreateUserID,:UpdateUserID)");
                // Parameters are listed in the same order as the placeholders in the SQL. Keep
                // that order when editing, since ODP.NET binds by position unless the command is
                // set to bind by name. AccountID and both user columns come from userInfo, not
                // from the entity.
                OracleParameter[] paramMaster = new OracleParameter[]{                   
                    new OracleParameter(":WagesID",OracleDbType.Int32,WagesID,ParameterDirection.Input),
                    new OracleParameter(":WagesName",OracleDbType.Varchar2,wagesEntity.WagesName,ParameterDirection.Input),
                    new OracleParameter(":SalaryType",OracleDbType.Int32,wagesEntity.SalaryType,ParameterDirection.Input),
                    new OracleParameter(":BeginAccountMonth",OracleDbType.Date,wagesEntity.BeginAccountMonth,ParameterDirection.Input),
                    new OracleParameter(":Remarks",OracleDbType.Varchar2,wagesEntity.Remarks,ParameterDirection.Input),
                    new OracleParameter(":AuditStatus",OracleDbType.Int32,wagesEntity.AuditStatus,ParameterDirection.Input),
                    new OracleParameter(":AccountID",OracleDbType.Int32, userInfo.AccountID,ParameterDirection.Input),
                    new OracleParameter(":CreateUserID",OracleDbType.Int32,userInfo.UserID,ParameterDirection.Input),
                    new OracleParameter(":UpdateUserID",OracleDbType.Int32,userInfo.UserID,ParameterDirection.Input)
                };
                result = oracleTrConn.ExecuteNonQuery(strSql.ToString(), paramMaster);                
                #endregion

                #region 判断是否copy数据
                // A CopyId of zero means there is no source strategy: the detail rows come from
                // the caller's DataSet and are written through EditWagesDetail on this same
                // transaction, and its returned result is not examined here. Any other value
                // copies the detail and goods rows of strategy CopyId entirely in SQL, and
                // dsDetail is not read at all.
                if (wagesEntity.CopyId == 0)
                {
                    EditWagesDetail(WagesID, dsDetail, userInfo, oracleTrConn);
                }
                else
                {
                    #region 复制工价明细
                    strSql.Clear();

                    // The copy re-keys each source row to the new WagesID and stamps the current
                    // user, but keeps AccountID from the source rows rather than from userInfo. A
                    // source id with no rows inserts nothing and does not block the commit.
                    strSql.Append(@"Insert into TP_TAT_WagesDetail
                               (WagesID,JobsID,PriceType,Weight,WeightPricing,KilnCarNum,CarPricing,
                                AccountID,CreateUserID,UpdateUserID)
                               Select :WagesID,JobsID,PriceType,Weight,WeightPricing,KilnCarNum,CarPricing,
                                AccountID,:CreateUserID,:UpdateUserID
                               From TP_TAT_WagesDetail Where WagesID = :CopyWagesID");                    
                    // The same array is bound again for the goods copy below, because both
                    // statements use the same four placeholders in the same order.
                    OracleParameter[] paramDetails = new OracleParameter[]{                
                        new OracleParameter(":WagesID",OracleDbType.Int32,WagesID,ParameterDirection.Input),
                        new OracleParameter(":CreateUserID",OracleDbType.Int32,userInfo.UserID,ParameterDirection.Input),
                        new OracleParameter(":UpdateUserID",OracleDbType.Int32,userInfo.UserID,ParameterDirection.Input),
                        new OracleParameter(":CopyWagesID",OracleDbType.Int32,wagesEntity.CopyId,ParameterDirection.Input),
                    };
                    resultDetail = oracleTrConn.ExecuteNonQuery(strSql.ToString(), paramDetails);

                    #endregion

                    #region 复制产品工价明细

                    strSql.Clear();
                    strSql.Append(@"Insert into TP_TAT_WagesGoodsDetail
                                  (WagesID,JobsID,GoodsID,Wages,PublicWages,PieceNum,AccountID
                                   ,CreateUserID,UpdateUserID)
                                   Select :WagesID,JobsID,GoodsID,Wages,PublicWages,PieceNum,AccountID
                                   ,:CreateUserID,:UpdateUserID
                                   From TP_TAT_WagesGoodsDetail where WagesID = :CopyWagesID");
                    resultDetail = resultDetail + oracleTrConn.ExecuteNonQuery(strSql.ToString(), paramDetails);

                    #endregion
                }
                #endregion

                // Only the master insert's count is tested. Detail or copy inserts that affected
                // no rows still commit together with the master row.
                if (result == 0)
                {
                    oracleTrConn.Rollback();
                    oracleTrConn.Disconnect();
                    serviceResult.Status = ServiceResultStatus.NoData;
                    serviceResult.Message = string.Format(Messages.MSG_CMN_W001, "工价策略", "新建");
                }
                else
                {
                    oracleTrConn.Commit();
                    oracleTrConn.Disconnect();
                    serviceResult.Status = ServiceResultStatus.Success;
                    serviceResult.Message = string.Format(Messages.MSG_CMN_I001, "工价策略", "新建");
                }
                
                return serviceResult;
            }
            catch (Exception ex)
            {
                // The connection state is checked first because the failure may have come from
                // Connect itself, leaving nothing to roll back. The exception is stored on the
                // result rather than rethrown, so callers must inspect Status.
                if (oracleTrConn.ConnState == ConnectionState.Open)
                {
                    oracleTrConn.Rollback();
                    oracleTrConn.Disconnect();
                }
                serviceResult.Exception = ex;
                serviceResult.Status = ServiceResultStatus.Exception;
                return serviceResult;
            }
        }
        #endregion

        #region EditWages(编辑工价策略)
        /// <summary>
        /// 编辑工价策略
        /// </summary>
        public static ServiceResultEntity EditWages(WagesEntity wagesEntity, DataSet dsDetail, SUserInfo userInfo)
        {
            int result = 0;

            IDBTransaction oracleTrConn = ClsDbFactory.CreateDBTransaction(DataBaseType.Oracle, DataManager.ConnectionString);

            ServiceResultEntity serviceResult = new ServiceResultEntity();

            try
            {
                oracleTrConn.Connect();

                #region 更新工价主表

                StringBuilder strSql = new StringBuilder();
                // The OPTimeStamp condition is an optimistic concurrency check: if the stored
                // stamp differs from the one the caller read, zero rows are updated.
                strSql.Append(@"Update TP_TAT_Wages
                               Set WagesName=:WagesName,
                                   SalaryType=:SalaryType,
                                   BeginAccountMonth=:BeginAccountMonth,
                                   Remarks=:Remarks,
                                   UpdateUserID=:UpdateUserID
                               Where WagesID=:WagesID and OPTimeStamp=:OPTimeStamp");
                OracleParameter[] paramMaster = new OracleParameter[]{                   
                    new OracleParameter(":WagesName",OracleDbType.Varchar2,wagesEntity.WagesName,ParameterDirection.Input),
                    new OracleParameter(":SalaryType",OracleDbType.Int32,wagesEntity.SalaryType,ParameterDirection.Input),
                    new OracleParameter(":BeginAccountMonth",OracleDbType.Date,wagesEntity.BeginAccountMonth,ParameterDirection.Input),
                    new OracleParameter(":Remarks",OracleDbType.Varchar2,wagesEntity.Remarks,ParameterDirection.Input),
                    new OracleParameter(":UpdateUserID",OracleDbType.Int32,userInfo.UserID,ParameterDirection.Input),
                    new OracleParameter(":WagesID",OracleDbType.Int32,wagesEntity.WagesID,ParameterDirection.Input),
                    new OracleParameter(":OPTimeStamp",OracleDbType.TimeStamp,wagesEntity.OPTimeStamp,ParameterDirection.Input)
                };
                result = oracleTrConn.ExecuteNonQuery(strSql.ToString(), paramMaster);                
                #endregion
                
                #region 更新明细表
                // Detail changes run before the master row count is checked, on the same
                // transaction, so a concurrency failure below rolls them back too. dsDetail must
                // be non-null here. A null throws inside the try and is reported as an Exception
                // result.
                EditWagesDetail(wagesEntity.WagesID, dsDetail, userInfo, oracleTrConn);
                #endregion
                
                // Zero rows means WagesID or the stamp did not match. This is reported as
                // ConcurrencyError, unlike the NoData status used by AddWages.
                if (result == 0)
                {
                    oracleTrConn.Rollback();
                    oracleTrConn.Disconnect();
                    serviceResult.Status = ServiceResultStatus.ConcurrencyError;
                    serviceResult.Message = string.Format(Messages.MSG_CMN_W001, "工价策略", "修改");
                }
                else
                {
                    oracleTrConn.Commit();
                    oracleTrConn.Disconnect();
                    serviceResult.Status = ServiceResultStatus.Success;
                    serviceResult.Message = string.Format(Messages.MSG_CMN_I001, "工价策略", "修改");
                }

                return serviceResult;
            }
            catch (Exception ex)
            {
                if (oracleTrConn.ConnState == ConnectionState.Open)
                {
                    oracleTrConn.Rollback();
                    oracleTrConn.Disconnect();
                }
                serviceResult.Exception = ex;
                serviceResult.Status = ServiceResultStatus.Exception;
                return serviceResult;
            }
        }
        #endregion

        #region AuditWages(审核工价策略)
        /// <summary>
        /// 审核工价策略
        /// </summary>
        public static ServiceResultEntity AuditWages(WagesEntity wagesEntity, SUserInfo userInfo)
        {
            int result = 0;

            IDBTransaction oracleTrConn = ClsDbFactory.CreateDBTransaction(DataBaseType.Oracle, DataManager.ConnectionString);

            ServiceResultEntity serviceResult = new ServiceResultEntity();

            try
            {
                oracleTrConn.Connect();

                //校验工价策略时间。
                if (wagesEntity.AuditStatus == Convert.ToInt32(AuditStatus.Approved))
                {
                    // The checks run only when the requested status is Approved, and other status
                    // changes skip them. A nonzero code is returned in OtherStatus with Status
                    // Warning after a rollback, before anything is written. For example, -998
                    // yields the message that a strategy of this type with the same start date
                    // already exists.
                    result = ValidationWages(oracleTrConn, wagesEntity, userInfo);
                    if (result != 0)
                    {
                        oracleTrConn.Rollback();
                        oracleTrConn.Disconnect();

                        serviceResult.Status = ServiceResultStatus.Warning;
                        serviceResult.OtherStatus = result;
                        if (result == -999)
                        {
                            serviceResult.Message = "策略开始月不能小于系统结算月!";
                        }
                        else if (result == -998)
                        {
                            serviceResult.Message = "已存在相同开始日期的该类型策略!";
                        }
                        return serviceResult;
                    }
                }

                // The stored audit date is the account date read through the same transaction, not
                // DateTime.Now.
                DateTime account = CommonModuleLogic.CommonModuleLogic.GetAccountDate(oracleTrConn, userInfo);

                //更新状态
                StringBuilder strSql = new StringBuilder();
                
                // AuditStatus is written exactly as the caller supplied it, so the same update
                // serves approval and any other status change. The OPTimeStamp condition rejects a
                // stale record.
                strSql.Append(@"Update TP_TAT_Wages
                               Set AuditStatus=:AuditStatus,
                                   Auditor=:Auditor,
                                   AuditlDate=:AuditlDate
                             Where WagesID=:WagesID
                               And OPTimeStamp=:OPTimeStamp");

                OracleParameter[] paramMaster = new OracleParameter[]{                   
                        new OracleParameter(":AuditStatus",OracleDbType.Int32,wagesEntity.AuditStatus,ParameterDirection.Input),
                        new OracleParameter(":Auditor",OracleDbType.Int32,userInfo.UserID,ParameterDirection.Input),
                        new OracleParameter(":AuditlDate",OracleDbType.Date,account,ParameterDirection.Input),                        
                        new OracleParameter(":WagesID",OracleDbType.Int32,wagesEntity.WagesID,ParameterDirection.Input),
                        new OracleParameter(":OPTimeStamp",OracleDbType.TimeStamp,wagesEntity.OPTimeStamp,ParameterDirection.Input)
                    };
                result = oracleTrConn.ExecuteNonQuery(strSql.ToString(), paramMaster);


                if (result == 0)
                {
                    oracleTrConn.Rollback();
                    oracleTrConn.Disconnect();
                    serviceResult.Status = ServiceResultStatus.ConcurrencyError;
                    serviceResult.Message = string.Format(Messages.MSG_CMN_W001, "工价策略", "审批");
                }
                else
                {
                    oracleTrConn.Commit();
                    oracleTrConn.Disconnect();
                    serviceResult.Status = ServiceResultStatus.Success;
                    serviceResult.Message = string.Format(Messages.MSG_CMN_I001, "工价策略", "审批");
                }

                return serviceResult;
            }
            catch (Exception ex)
            {
                if (oracleTrConn.ConnState == ConnectionState.Open)
                {
                    oracleTrConn.Rollback();
                    oracleTrConn.Disconnect();
                }
                serviceResult.Exception = ex;
                serviceResult.Status = ServiceResultStatus.Exception;
                return serviceResult;
            }
        }
        #endregion

        #region StopWages(停用工价策略)

        /// <summary>
        /// Stopping clears ValueFlag on the master row, which stays in the table, then deletes all
        /// of its detail and goods rows in the same transaction.
        /// </summary>
        public static ServiceResultEntity StopWages(WagesEntity wagesEntity, SUserInfo userInfo)
        {
            int result = 0;

            IDBTransaction oracleTrConn = ClsDbFactory.CreateDBTransaction(DataBaseType.Oracle, DataManager.ConnectionString);

            ServiceResultEntity serviceResult = new ServiceResultEntity();

            try
            {
                oracleTrConn.Connect();

                DateTime account = CommonModuleLogic.CommonModuleLogic.GetAccountDate(oracleTrConn, userInfo);

                //更新状态
                StringBuilder strSql = new StringBuilder();
                strSql.Append(@"Update TP_TAT_Wages
                               Set ValueFlag = 0
                             Where WagesID=:WagesID
                               And OPTimeStamp=:OPTimeStamp");

                OracleParameter[] paramMaster = new OracleParameter[]{   
                        new OracleParameter(":WagesID",OracleDbType.Int32,wagesEntity.WagesID,ParameterDirection.Input),
                        new OracleParameter(":OPTimeStamp",OracleDbType.TimeStamp,wagesEntity.OPTimeStamp,ParameterDirection.Input)
                    };
                result = oracleTrConn.ExecuteNonQuery(strSql.ToString(), paramMaster);

                // A stale stamp returns ConcurrencyError before any detail rows are deleted, so
                // nothing has been changed when the rollback runs.
                if (result == 0)
                {
                    oracleTrConn.Rollback();
                    oracleTrConn.Disconnect();
                    serviceResult.Status = ServiceResultStatus.ConcurrencyError;
                    serviceResult.Message = string.Format(Messages.MSG_CMN_W001, "工价策略", "停用");
                    return serviceResult;
                }

                strSql.Clear();
                // The deletes run only after the master update matched. Their counts are added to
                // result but not tested, so a strategy with no detail rows still commits as a
                // success.
                strSql.Append(@"Delete from TP_TAT_WagesDetail
                               Where WagesID = :WagesID");
                paramMaster = new OracleParameter[]{                   
                        new OracleParameter(":WagesID",OracleDbType.Int32,wagesEntity.WagesID,ParameterDirection.Input)
                    };
                result = result + oracleTrConn.ExecuteNonQuery(strSql.ToString(), paramMaster);

                strSql.Clear();
                strSql.Append(@"Delete from TP_TAT_WagesGoodsDetail
                               Where WagesID = :WagesID");
                paramMaster = new OracleParameter[]{                   
                        new OracleParameter(":WagesID",OracleDbType.Int32,wagesEntity.WagesID,ParameterDirection.Input)
                    };
                result = result + oracleTrConn.ExecuteNonQuery(strSql.ToString(), paramMaster);

                oracleTrConn.Commit();
                oracleTrConn.Disconnect();
                serviceResult.Status = ServiceResultStatus.Success;
                serviceResult.Message = string.Format(Messages.MSG_CMN_I001, "工价策略", "停用");

                return serviceResult;
            }
            catch (Exception ex)
            {
                if (oracleTrConn.ConnState == ConnectionState.Open)
                {
                    oracleTrConn.Rollback();
                    oracleTrConn.Disconnect();
                }
                serviceResult.Exception = ex;
                serviceResult.Status = ServiceResultStatus.Exception;
                return serviceResult;
            }
        }
        #endregion
        #region ValidationWages 工价策略开始时间和同种工价互斥性

        /// <summary>
        /// 工价策略开始时间和同种工价互斥性
        /// </summary>
        /// <param name="trConn"></param>
        /// <param name="wagesEntity"></param>
        /// <param name="userInfo"></param>
        /// <returns></returns>
        public static int ValidationWages(IDBTransaction trConn, WagesEntity wagesEntity, SUserInfo userInfo)
        {
            try
            {
                // Returns 0 when both checks pass, -999 when the first fails and -998 when the
                // second fails. The checks run in that order, so a strategy that fails both gets
                // -999. It reads through the caller's transaction and neither commits nor
                // disconnects it. Any exception propagates to the caller, whose catch rolls back.
                StringBuilder strSql = new StringBuilder();

                #region 1 开始月与系统结算月验证
                // Fails when any TP_MST_SystemDate row of type 5 has a DateValue on or after the
                // begin month. For example, if DateValue falls in month M, a begin month of M or
                // earlier is rejected and M+1 passes. AuditWages pairs -999 with the message that
                // the start month cannot precede the system settlement month.
                strSql.Append(@"Select * from TP_MST_SystemDate
                           Where SystemDateType = 5
                           and  DateValue >= :BeginAccountMonth");
                OracleParameter[] paramCondition = new OracleParameter[]{
                            new OracleParameter(":BeginAccountMonth",OracleDbType.Date,wagesEntity.BeginAccountMonth,ParameterDirection.Input)
                        };
                DataTable dt = trConn.GetSqlResultToDt(strSql.ToString(), paramCondition);

                if (dt.Rows.Count != 0)
                {
                    return -999;
                }
                #endregion
                #region 2.互斥条件验证

                strSql.Clear();
                // Fails when this account already has a strategy of the same SalaryType with
                // exactly the same BeginAccountMonth, AuditStatus 1 and ValueFlag 1.
                strSql.Append(@"Select * from TP_TAT_Wages
                           Where SalaryType = :SalaryType
                           and BeginAccountMonth = :BeginAccountMonth
                           and AccountID=:AccountID
                           and AuditStatus = 1
                           and ValueFlag = 1");

                OracleParameter[] paramCondition1 = new OracleParameter[]{
                            new OracleParameter(":SalaryType",OracleDbType.Int32,wagesEntity.SalaryType,ParameterDirection.Input),
                            new OracleParameter(":BeginAccountMonth",OracleDbType.Date,wagesEntity.BeginAccountMonth,ParameterDirection.Input),
                            new OracleParameter(":AccountID",OracleDbType.Int32,userInfo.AccountID,ParameterDirection.Input)
                        };
                DataTable dt1 = trConn.GetSqlResultToDt(strSql.ToString(), paramCondition1);

                if (dt1.Rows.Count != 0)
                {
                    return -998;
                }
                #endregion
                return 0;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        #endregion
        #endregion

        #region 工价策略明细表

        #region EditWagesDetail(更新工价策略明细表)
        /// <summary>
        /// 更新工价策略明细表
        /// </summary>
        public static ServiceResultEntity EditWagesDetail(int WagesID, DataSet dsDetail, SUserInfo userInfo, IDBTransaction oracleTrConn)
        {
            // Applies the row states of the first table in dsDetail to TP_TAT_WagesDetail. Added
            // rows are inserted, Modified rows are updated, Deleted rows are removed along with
            // that job's goods rows, and Unchanged rows are skipped. result sums the rows affected
            // by every statement. For example, two inserts, one update and a delete that removes
            // one detail row and three goods rows give 2 + 1 + 1 + 3 = 7.
            int result = 0;

            // autoCommit is true only when this method opens its own transaction. When the caller
            // passes a transaction, the caller owns both the commit and the rollback, and this
            // method returns without touching either.
            bool autoCommit = false;
            // A transaction passed in by the caller must already be connected, because Connect is
            // only called on a transaction created here.
            if (oracleTrConn == null)
            {
                oracleTrConn = ClsDbFactory.CreateDBTransaction(DataBaseType.Oracle, DataManager.ConnectionString);
                autoCommit = true;
            }
            
            ServiceResultEntity serviceResult = new ServiceResultEntity();

            StringBuilder strSql = new StringBuilder();

            try
            {                
                if (autoCommit)
                {
                    oracleTrConn.Connect();
                }                     
                // Only the first table is read. A null DataSet or one with no tables throws, and
                // the exception is rethrown to the caller.
                DataTable dt = dsDetail.Tables[0];

                foreach (DataRow row in dt.Rows)
                {
                    // The four nullable values are reset for each row so one row's quantities
                    // never carry into the next. Deleted rows keep them null because their current
                    // values cannot be read.
                    decimal? Weight = null;
                    decimal? WeightPricing = null;
                    decimal? KilnCarNum = null;
                    decimal? CarPricing = null;

                    if (row.RowState != DataRowState.Deleted && row.RowState != DataRowState.Detached)
                    {
                        // A non-deleted row without PriceType is skipped entirely, so an Added or
                        // Modified row with no price type is never written.
                        if (row["PriceType"] == null || row["PriceType"] == DBNull.Value)
                        { 
                            continue;
                        }
                        // PriceType 3 stores OneCount and OnePrice as KilnCarNum and CarPricing,
                        // and 4 stores them as Weight and WeightPricing; any other type leaves all
                        // four null. For example, an added row with PriceType 3, OneCount 12 and
                        // OnePrice 8.5 is inserted with KilnCarNum 12, CarPricing 8.5 and null
                        // Weight and WeightPricing. A DBNull in OneCount or OnePrice makes
                        // Convert.ToDecimal throw.
                        if (Convert.ToInt32(row["PriceType"]) == 3)
                        {
                            KilnCarNum = Convert.ToDecimal(row["OneCount"]);
                            CarPricing = Convert.ToDecimal(row["OnePrice"]);
                        }
                        else if (Convert.ToInt32(row["PriceType"]) == 4)
                        {
                            Weight = Convert.ToDecimal(row["OneCount"]);
                            WeightPricing = Convert.ToDecimal(row["OnePrice"]);
                        }
                    }

                    if (row.RowState == DataRowState.Added) //insert
                    {
                        strSql.Clear();
                        strSql.Append(@"Insert into TP_TAT_WagesDetail(WagesID,JobsID,PriceType,
                                            Weight,WeightPricing,KilnCarNum,CarPricing,AccountID,
                                            CreateUserID,UpdateUserID)
                                       Values(:WagesID,:JobsID,:PriceType,
                                            :Weight,:WeightPricing,:KilnCarNum,:CarPricing,:AccountID,
                                            :CreateUserID,:UpdateUserID)");
                        OracleParameter[] paramDetail = new OracleParameter[]{
                            new OracleParameter(":WagesID",OracleDbType.Int32,WagesID,ParameterDirection.Input),
                            new OracleParameter(":JobsID",OracleDbType.Int32,row["JobsId"],ParameterDirection.Input),
                            new OracleParameter(":PriceType",OracleDbType.Int32,row["PriceType"],ParameterDirection.Input),
                            new OracleParameter(":Weight",OracleDbType.Decimal,Weight,ParameterDirection.Input),
                            new OracleParameter(":WeightPricing",OracleDbType.Decimal,WeightPricing,ParameterDirection.Input),
                            new OracleParameter(":KilnCarNum",OracleDbType.Decimal,KilnCarNum,ParameterDirection.Input),
                            new OracleParameter(":CarPricing",OracleDbType.Decimal,CarPricing,ParameterDirection.Input),
                            new OracleParameter(":AccountID",OracleDbType.Int32,userInfo.AccountID,ParameterDirection.Input),
                            new OracleParameter(":CreateUserID",OracleDbType.Int32,userInfo.UserID,ParameterDirection.Input),
                            new OracleParameter(":UpdateUserID",OracleDbType.Int32,userInfo.UserID,ParameterDirection.Input),
                        };
                        result = result + oracleTrConn.ExecuteNonQuery(strSql.ToString(), paramDetail);

                    }
                    else if (row.RowState == DataRowState.Modified) //update
                    {
                        strSql.Clear();
                        // Rows are matched by WagesID and the row's current JobsId, and the job
                        // itself is not changed. Every update rewrites all four quantity and price
                        // columns, so switching a row from type 3 to 4 nulls KilnCarNum and
                        // CarPricing.
                        strSql.Append(@"Update TP_TAT_WagesDetail
                                       Set PriceType=:PriceType,
                                           Weight=:Weight,
                                           WeightPricing=:WeightPricing,
                                           KilnCarNum=:KilnCarNum,
                                           CarPricing=:CarPricing,
                                           UpdateUserID=:UpdateUserID
                                           Where WagesID=:WagesID and JobsID=:JobsID");
                        OracleParameter[] paramDetail = new OracleParameter[]{
                            new OracleParameter(":PriceType",OracleDbType.Int32,row["PriceType"],ParameterDirection.Input),
                            new OracleParameter(":Weight",OracleDbType.Decimal,Weight,ParameterDirection.Input),
                            new OracleParameter(":WeightPricing",OracleDbType.Decimal,WeightPricing,ParameterDirection.Input),
                            new OracleParameter(":KilnCarNum",OracleDbType.Decimal,KilnCarNum,ParameterDirection.Input),
                            new OracleParameter(":CarPricing",OracleDbType.Decimal,CarPricing,ParameterDirection.Input),
                            new OracleParameter(":UpdateUserID",OracleDbType.Int32,userInfo.UserID,ParameterDirection.Input),
                            new OracleParameter(":WagesID",OracleDbType.Int32,WagesID,ParameterDirection.Input),
                            new OracleParameter(":JobsID",OracleDbType.Int32,row["JobsId"],ParameterDirection.Input),                            
                        };
                        result = result + oracleTrConn.ExecuteNonQuery(strSql.ToString(), paramDetail);

                    }
                    else if (row.RowState == DataRowState.Deleted) //delete
                    {
                        strSql.Clear();
                        strSql.Append(@"Delete from TP_TAT_WagesDetail
                                       Where WagesID=:WagesID and JobsID=:JobsID");
                        OracleParameter[] paramDetail = new OracleParameter[]{
                            new OracleParameter(":WagesID",OracleDbType.Int32,WagesID,ParameterDirection.Input),
                            new OracleParameter(":JobsID",OracleDbType.Int32,row["JobsId",DataRowVersion.Original],ParameterDirection.Input),
                        };
                        result = result + oracleTrConn.ExecuteNonQuery(strSql.ToString(), paramDetail);

                        //删除产品工价
                        strSql.Clear();
                        strSql.Append(@"Delete from TP_TAT_WagesGoodsDetail
                                       Where WagesID=:WagesID and JobsID=:JobsID");
                        // The same two parameters remove that job's goods-level rows, keeping
                        // TP_TAT_WagesGoodsDetail in step with the detail rows.
                        result = result + oracleTrConn.ExecuteNonQuery(strSql.ToString(), paramDetail);
                    }
                }

                // With a caller's transaction, the method returns without setting Status or
                // Message. Commit, rollback and any row-count decision are left to the caller.
                if (!autoCommit)
                {
                    return serviceResult;
                }

                // For its own transaction, zero affected rows across all statements, for example a
                // DataSet holding only Unchanged rows, rolls back as NoData. The messages name the
                // create action whatever mix of inserts, updates and deletes actually ran.
                if (autoCommit && result == 0)
                {
                    oracleTrConn.Rollback();
                    oracleTrConn.Disconnect();
                    serviceResult.Status = ServiceResultStatus.NoData;
                    serviceResult.Message = string.Format(Messages.MSG_CMN_W001, "工价策略明细", "新建");
                }
                else
                {
                    oracleTrConn.Commit();
                    oracleTrConn.Disconnect();
                    serviceResult.Status = ServiceResultStatus.Success;
                    serviceResult.Message = string.Format(Messages.MSG_CMN_I001, "工价策略明细", "新建");
                }

                return serviceResult;
            }
            catch (Exception ex)
            {
                // Only a transaction this method created is rolled back here. A caller's
                // transaction is left to the caller's catch block, which receives the rethrown
                // exception.
                if (autoCommit && oracleTrConn.ConnState == ConnectionState.Open)
                {
                    oracleTrConn.Rollback();
                    oracleTrConn.Disconnect();
                }
                throw ex;
            }
        }
        #endregion

        #endregion

        #endregion
    }
}
