/*
 * Writes wage and salary records to Oracle tables through IDBTransaction objects from
 * ClsDbFactory: goods wage detail rows per wage and job, and basic salary strategy headers with
 * their detail rows. Each method that returns a ServiceResultEntity opens its own transaction,
 * runs parameterised SQL, commits when the deciding statement count is non-zero, and otherwise
 * rolls back and returns Warning or ConcurrencyError. The update, stop and audit statements match
 * on BasicSalaryID plus OPTimeStamp, so callers must pass back the timestamp they last read.
 * ValidationBasicSalary runs inside the transaction AuditBasicSalary has already opened and only
 * returns a code, leaving rollback to that caller. In the result-returning methods, exceptions are
 * caught, rolled back when the connection is open, and returned inside the result instead of being
 * thrown.
 */
using System;
using System.Data;
using System.Text;
using System.Data.SqlClient;
using Oracle.DataAccess.Client;
using Brisalin.LANLEVO.PRD.Basics.DataAccess;
using Brisalin.LANLEVO.PRD.Basics.BaseResources.Constant;
using Brisalin.LANLEVO.PRD.Basics.BaseResources;
using Brisalin.LANLEVO.PRD.Service.DataModels;
using Brisalin.LANLEVO.PRD.Service.CommonModuleLogic;
using Brisalin.LANLEVO.PRD.WCF.DataModels;

namespace Brisalin.LANLEVO.PRD.Service.TATModuleLogic
{
    public partial class TATModuleLogicDAL
    {
        /// <summary>
        /// 修改薪资货品明细
        /// </summary>
        /// <param name="WagesID"></param>
        /// <param name="JobsID"></param>
        /// <param name="dsDetail"></param>
        /// <param name="userInfo"></param>
        /// <returns> 0: Successful</returns>
        public static ServiceResultEntity EditWagesGoodsDetail(Int32 WagesID,Int32 JobsID,DataSet dsDetail, SUserInfo userInfo)
        {
            // Running total of rows affected by every insert, update and delete in the loop; only
            // this sum decides between commit and rollback.
            int iCmdExec = 0;
            // The transaction is built from the warehouse database type and connection string.
            // Connect must run before any statement, and each exit path below either commits or
            // rolls back and then disconnects.
            IDBTransaction trConn = ClsDbFactory.CreateDBTransaction(DataManager.WarehouseDatabaseType,
                                                DataManager.ConnectionString);

            ServiceResultEntity SeResult = new ServiceResultEntity();
            // A single builder is reused for every row; each branch clears it first so SQL from
            // the previous row never carries into the next statement.
            StringBuilder sbSql = new StringBuilder();
            try
            {
                trConn.Connect();
                // Only the first table is read, and rows are dispatched by RowState, so the
                // DataSet must still carry its change tracking. Unchanged and detached rows match
                // no branch and are ignored.
                DataTable dt = dsDetail.Tables[0];
                foreach (DataRow dr in dt.Rows)
                {
                    if (dr.RowState == DataRowState.Added)
                    {
                        // Added rows without a GoodsID, such as an empty grid line, are skipped
                        // rather than inserted and add nothing to iCmdExec.
                        if (dr["GoodsID"]==DBNull.Value)
                        {
                            continue;
                        }

                        sbSql.Clear();
                        sbSql.Append(@"Insert into TP_TAT_WagesGoodsDetail
                                       (WagesID,JobsID,GoodsID,PieceNum,Wages,PublicWages,AccountID,
                                        CreateUserID,UpdateUserID)
                                       Values
                                       (:WagesID,:JobsID,:GoodsID,:PieceNum,:Wages,:PublicWages,:AccountID,
                                        :CreateUserID,:UpdateUserID)");
                        // WagesID and JobsID come from the method arguments here, not from the
                        // row; AccountID, CreateUserID and UpdateUserID come from userInfo.
                        OracleParameter[] sqlPra = new OracleParameter[]
                                           {
                                               new OracleParameter(":WagesID",OracleDbType.Int32, WagesID,ParameterDirection.Input),
                                               new OracleParameter(":JobsID",OracleDbType.Int32, JobsID,ParameterDirection.Input),
                                               new OracleParameter(":GoodsID",OracleDbType.Int32, dr["GoodsID"],ParameterDirection.Input),
                                               new OracleParameter(":PieceNum",OracleDbType.Decimal, dr["PieceNum"],ParameterDirection.Input),
                                               new OracleParameter(":Wages",OracleDbType.Decimal, dr["Wages"],ParameterDirection.Input),
                                               new OracleParameter(":PublicWages",OracleDbType.Decimal, dr["PublicWages"],ParameterDirection.Input),
                                               new OracleParameter(":AccountID",OracleDbType.Int32, userInfo.AccountID,ParameterDirection.Input),
                                               new OracleParameter(":CreateUserID",OracleDbType.Int32, userInfo.UserID,ParameterDirection.Input),
                                               new OracleParameter(":UpdateUserID",OracleDbType.Int32, userInfo.UserID,ParameterDirection.Input)                                               
                                           };

                        // ExecuteNonQuery returns the number of affected rows, so each successful
                        // insert adds one to the total.
                        iCmdExec += trConn.ExecuteNonQuery(sbSql.ToString(), sqlPra);
                    }
                    else if(dr.RowState == DataRowState.Modified)
                    {
                        sbSql.Clear();
                        sbSql.Append(@"Update TP_TAT_WagesGoodsDetail
                                       Set PieceNum=:PieceNum,
                                           Wages=:Wages,
                                           PublicWages=:PublicWages,
                                           UpdateUserID=:UpdateUserID
                                       Where WagesID=:WagesID and JobsID=:JobsID and GoodsID=:GoodsID");
                        // Rows are keyed by WagesID, JobsID and GoodsID. In this branch JobsID is
                        // read from the row's JobsId column (current version), while WagesID still
                        // comes from the argument; only PieceNum, the two wage columns and
                        // UpdateUserID change.
                        OracleParameter[] sqlPra = new OracleParameter[]
                                           {
                                               new OracleParameter(":PieceNum",OracleDbType.Decimal, dr["PieceNum"],ParameterDirection.Input),
                                               new OracleParameter(":Wages",OracleDbType.Decimal, dr["Wages"],ParameterDirection.Input),
                                               new OracleParameter(":PublicWages",OracleDbType.Decimal, dr["PublicWages"],ParameterDirection.Input),
                                               new OracleParameter(":UpdateUserID",OracleDbType.Int32, userInfo.UserID,ParameterDirection.Input),
                                               new OracleParameter(":WagesID",OracleDbType.Int32, WagesID,ParameterDirection.Input),
                                               new OracleParameter(":JobsID",OracleDbType.Int32, dr["JobsId"],ParameterDirection.Input),
                                               new OracleParameter(":GoodsID",OracleDbType.Int32, dr["GoodsID"],ParameterDirection.Input)
                                           };

                        // An update that matches no row adds zero, so a modified row whose key no
                        // longer exists makes no change.
                        iCmdExec += trConn.ExecuteNonQuery(sbSql.ToString(), sqlPra);
                    }
                    else if (dr.RowState == DataRowState.Deleted)
                    {
                        sbSql.Clear();
                        sbSql.Append(@"Delete from TP_TAT_WagesGoodsDetail
                                       Where WagesID=:WagesID and JobsID=:JobsID and GoodsID=:GoodsID");
                        // A deleted DataRow throws if its current values are read, so JobsId and
                        // GoodsID are taken from DataRowVersion.Original to locate the stored row.
                        OracleParameter[] sqlPra = new OracleParameter[]
                                           {                                               
                                               new OracleParameter(":WagesID",OracleDbType.Int32, WagesID,ParameterDirection.Input),
                                               new OracleParameter(":JobsID",OracleDbType.Int32, dr["JobsId",DataRowVersion.Original],ParameterDirection.Input),
                                               new OracleParameter(":GoodsID",OracleDbType.Int32, dr["GoodsID",DataRowVersion.Original],ParameterDirection.Input)
                                           };

                        iCmdExec += trConn.ExecuteNonQuery(sbSql.ToString(), sqlPra);
                    }
                }                
             
                // A total of zero, for example when every row is unchanged or every added row
                // lacks GoodsID, rolls back and returns Warning. One affected row anywhere in the
                // table is enough for all statements to commit together.
                if (iCmdExec == 0)
                {
                    trConn.Rollback();
                    trConn.Disconnect();
                    SeResult.Status = ServiceResultStatus.Warning;
                    SeResult.Message = string.Format(Messages.MSG_CMN_W001, "产品工价明细", "新建");
                    return SeResult;
                }

                // All inserts, updates and deletes for the table become visible at once here; a
                // failure part way through never commits a partial set.
                trConn.Commit();
                trConn.Disconnect();
                SeResult.Status = ServiceResultStatus.Success;
                SeResult.Message = string.Format(Messages.MSG_CMN_I001, "产品工价明细", "新建");
                return SeResult;
            }
            catch (Exception ex)
            {
                // Rollback is attempted only when the connection reached Open; if Connect itself
                // failed there is nothing to undo. No Message is set on this path, so callers must
                // check Status and Exception.
                if (trConn.ConnState == ConnectionState.Open)
                {
                    trConn.Rollback();
                    trConn.Disconnect();
                }
                SeResult.Exception = ex;
                SeResult.Status = ServiceResultStatus.Exception;
                return SeResult;
            }         
        }

        #region 基本工资策略


        /// <summary>
        /// 新建基本工资
        /// </summary>
        /// <param name="dfEntity"></param>
        /// <param name="userInfo"></param>
        /// <returns> 0: Successful</returns>
        public static ServiceResultEntity AddBasicSalary(BasicSalaryEntity dfEntity, SUserInfo userInfo)
        {
            // Row count of the header insert; this count alone decides commit or rollback.
            int iCmdExec = 0;
            int iCmdExec2 = 0;
            IDBTransaction trConn = ClsDbFactory.CreateDBTransaction(DataManager.WarehouseDatabaseType,
                                                DataManager.ConnectionString);

            ServiceResultEntity SeResult = new ServiceResultEntity();

            try
            {
                trConn.Connect();
                //取得BasicSalaryID序列值
                StringBuilder sbSql = new StringBuilder();
                sbSql.Clear();
                // The new key is drawn from the sequence before the insert so the same value can
                // be bound into both the header and any copied detail rows. Oracle sequence values
                // are consumed even when the transaction later rolls back, so IDs can have gaps.
                sbSql.Append("select SEQ_TAT_BasicSalary_ID.nextval from dual");
                // GetSqlResultToStr returns the value as text and Convert.ToInt32 turns it into
                // the key; a value outside Int32 range would throw and end in the catch block.
                int iBasicSalaryID = Convert.ToInt32(trConn.GetSqlResultToStr(sbSql.ToString(), null));
                

                sbSql.Clear();
                sbSql.Append(@"Insert into TP_TAT_BasicSalary
                               (BasicSalaryID,BasicSalaryName,SalaryType,
                               BeginAccountMonth,Remarks,AuditStatus,AccountID,CreateUserID,UpdateUserID)
                               Values
                               (:BasicSalaryID,:BasicSalaryName,:SalaryType,
                               :BeginAccountMonth,:Remarks,:AuditStatus,:AccountID,:CreateUserID,:UpdateUserID)");
                // AuditStatus is taken from the entity as supplied by the caller, while AccountID
                // and both user IDs come from userInfo.
                OracleParameter[] sqlPra = new OracleParameter[]
                                       {
                                           new OracleParameter(":BasicSalaryID",OracleDbType.Int32, iBasicSalaryID,ParameterDirection.Input),
                                           new OracleParameter(":BasicSalaryName",OracleDbType.Varchar2, dfEntity.BasicSalaryName,ParameterDirection.Input),
                                           new OracleParameter(":SalaryType",OracleDbType.Int32, dfEntity.SalaryType,ParameterDirection.Input),
                                           new OracleParameter(":BeginAccountMonth",OracleDbType.Date, dfEntity.BeginAccountMonth,ParameterDirection.Input),
                                           new OracleParameter(":Remarks",OracleDbType.Varchar2, dfEntity.Remarks,ParameterDirection.Input),
                                           new OracleParameter(":AuditStatus",OracleDbType.Int32, dfEntity.AuditStatus,ParameterDirection.Input),
                                           new OracleParameter(":AccountID",OracleDbType.Int32, userInfo.AccountID,ParameterDirection.Input),
                                           new OracleParameter(":CreateUserID",OracleDbType.Int32, userInfo.UserID,ParameterDirection.Input),
                                           new OracleParameter(":UpdateUserID",OracleDbType.Int32, userInfo.UserID,ParameterDirection.Input)
                                       };

                 // Only this header insert count is checked below to decide commit or rollback.
                 iCmdExec = trConn.ExecuteNonQuery(sbSql.ToString(), sqlPra);
                //如果是复制新增
                if (dfEntity.CopyId != 0)
                {
                    // A non-zero CopyId names an existing strategy whose detail rows are
                    // duplicated under the new ID with one INSERT ... SELECT. JobsID, BasicSalary,
                    // Subsidy, MinimumSalary and AccountID are copied as stored; only the owner ID
                    // and user IDs are replaced. If the source has no detail rows, nothing is
                    // copied and the header still commits.
                    sbSql.Clear();
                    sbSql.Append(@"Insert into TP_TAT_BasicSalaryDetail
                               (BasicSalaryID,JobsID,BasicSalary,Subsidy,MinimumSalary,AccountID,CreateUserID,UpdateUserID)
                               Select :BasicSalaryID,JobsID,BasicSalary,Subsidy,MinimumSalary,AccountID,:CreateUserID,:UpdateUserID
                               From TP_TAT_BasicSalaryDetail Where BasicSalaryID = :CopyDefectFineID");

                    sqlPra = new OracleParameter[]
                                       {
                                           new OracleParameter(":BasicSalaryID",OracleDbType.Int32, iBasicSalaryID,ParameterDirection.Input),
                                           new OracleParameter(":CreateUserID",OracleDbType.Int32, userInfo.UserID,ParameterDirection.Input),
                                           new OracleParameter(":UpdateUserID",OracleDbType.Int32, userInfo.UserID,ParameterDirection.Input),
                                           new OracleParameter(":CopyDefectFineID",OracleDbType.Int32, dfEntity.CopyId,ParameterDirection.Input)                                           
                                       };

                    iCmdExec2 = trConn.ExecuteNonQuery(sbSql.ToString(), sqlPra);
                }

                // Zero rows from the header insert means no strategy was created; the rollback
                // also removes any detail rows copied above.
                if (iCmdExec == 0)
                {
                    trConn.Rollback();
                    trConn.Disconnect();
                    SeResult.Status = ServiceResultStatus.Warning;
                    SeResult.Message = string.Format(Messages.MSG_CMN_W001, "基本工资策略", "新建");
                    return SeResult;
                }

                // The header and the copied detail rows commit together, so a copy never leaves a
                // header without its details or the reverse.
                trConn.Commit();
                trConn.Disconnect();
                SeResult.Status = ServiceResultStatus.Success;
                SeResult.Message = string.Format(Messages.MSG_CMN_I001, "基本工资策略", "新建");
                return SeResult;
            }
            catch (Exception ex)
            {
                // Only an open connection is rolled back; the exception is returned in the result
                // with no Message set.
                if (trConn.ConnState == ConnectionState.Open)
                {
                    trConn.Rollback();
                    trConn.Disconnect();
                }
                SeResult.Exception = ex;
                SeResult.Status = ServiceResultStatus.Exception;
                return SeResult;
            }
        }


        /// <summary>
        /// 修改基本工资
        /// </summary>
        /// <param name="dfEntity"></param>
        /// <param name="userInfo"></param>
        /// <returns> 0: Successful</returns>
        public static ServiceResultEntity UpdateBasicSalary(BasicSalaryEntity dfEntity, SUserInfo userInfo)
        {
            int iCmdExec = 0;

            IDBTransaction trConn = ClsDbFactory.CreateDBTransaction(DataManager.WarehouseDatabaseType,
                                                DataManager.ConnectionString);

            ServiceResultEntity SeResult = new ServiceResultEntity();
            try
            {
                // Connect must run before building the statement, because every later rollback or
                // commit assumes an open connection.
                trConn.Connect();
                StringBuilder sbSql = new StringBuilder();
                // The OPTimeStamp condition makes this an optimistic concurrency check: the caller
                // must send the timestamp it read. AuditStatus, AccountID and CreateUserID are not
                // touched by this statement.
                sbSql.Append(@"Update TP_TAT_BasicSalary
                               Set BasicSalaryName=:BasicSalaryName,
                                   SalaryType=:SalaryType,
                                   BeginAccountMonth=:BeginAccountMonth,
                                   Remarks=:Remarks,
                                   UpdateUserID=:UpdateUserID
                             Where BasicSalaryID=:BasicSalaryID
                               And OPTimeStamp=:OPTimeStamp");
                OracleParameter[] sqlPra = new OracleParameter[]
                                           {
                                               new OracleParameter(":BasicSalaryName",OracleDbType.Varchar2, dfEntity.BasicSalaryName,ParameterDirection.Input),
                                               new OracleParameter(":SalaryType",OracleDbType.Int32, dfEntity.SalaryType,ParameterDirection.Input),
                                               new OracleParameter(":BeginAccountMonth",OracleDbType.Date, dfEntity.BeginAccountMonth,ParameterDirection.Input),
                                               new OracleParameter(":Remarks",OracleDbType.Varchar2, dfEntity.Remarks,ParameterDirection.Input),
                                               new OracleParameter(":UpdateUserID",OracleDbType.Int32, userInfo.UserID,ParameterDirection.Input),
                                               new OracleParameter(":BasicSalaryID",OracleDbType.Int32, dfEntity.BasicSalaryID,ParameterDirection.Input),
                                               new OracleParameter(":OPTimeStamp",OracleDbType.TimeStamp, dfEntity.OPTimeStamp,ParameterDirection.Input)
                                           };

                iCmdExec = trConn.ExecuteNonQuery(sbSql.ToString(), sqlPra);

                // Zero rows updated is reported as ConcurrencyError, which is the signal that the record
                // was changed or removed by someone else.
                if (iCmdExec == 0)
                {
                    // Nothing was written, but the rollback and disconnect still close the
                    // transaction before the method returns.
                    trConn.Rollback();
                    trConn.Disconnect();
                    SeResult.Status = ServiceResultStatus.ConcurrencyError;
                    SeResult.Message = string.Format(Messages.MSG_CMN_W001, "基本工资策略", "修改");
                    return SeResult;
                }

                // One header row changed, so the edit is committed and Success is returned.
                trConn.Commit();
                trConn.Disconnect();
                SeResult.Status = ServiceResultStatus.Success;
                SeResult.Message = string.Format(Messages.MSG_CMN_I001, "基本工资策略", "修改");
                return SeResult;
            }
            catch (Exception ex)
            {
                // Rollback only when the connection is open; otherwise the exception is just
                // recorded in the result.
                if (trConn.ConnState == ConnectionState.Open)
                {
                    trConn.Rollback();
                    trConn.Disconnect();
                }
                SeResult.Exception = ex;
                SeResult.Status = ServiceResultStatus.Exception;
                return SeResult;
            }
        }


        /// <summary>
        /// 停用基本工资
        /// </summary>
        /// <param name="dfEntity"></param>
        /// <param name="userInfo"></param>
        /// <returns> 0: Successful</returns>
        public static ServiceResultEntity StopBasicSalary(BasicSalaryEntity dfEntity, SUserInfo userInfo)
        {
            int iCmdExec = 0;

            IDBTransaction trConn = ClsDbFactory.CreateDBTransaction(DataManager.WarehouseDatabaseType,
                                                DataManager.ConnectionString);

            ServiceResultEntity SeResult = new ServiceResultEntity();
            try
            {
                trConn.Connect();
                DateTime currentDate = CommonModuleLogic.CommonModuleLogic.GetAccountDate(trConn, userInfo);

                StringBuilder sbSql = new StringBuilder();
                // Stopping marks the header with ValueFlag 0 rather than deleting it, and the
                // caller's OPTimeStamp must still match the stored row.
                sbSql.Append(@"Update TP_TAT_BasicSalary
                               Set ValueFlag = 0
                             Where BasicSalaryID=:BasicSalaryID
                               And OPTimeStamp=:OPTimeStamp");
                OracleParameter[] sqlPra = new OracleParameter[]
                                           {                                               
                                               new OracleParameter(":BasicSalaryID",OracleDbType.Int32, dfEntity.BasicSalaryID,ParameterDirection.Input),
                                               new OracleParameter(":OPTimeStamp",OracleDbType.TimeStamp, dfEntity.OPTimeStamp,ParameterDirection.Input)
                                           };

                iCmdExec = trConn.ExecuteNonQuery(sbSql.ToString(), sqlPra);

                // A stale timestamp or an unknown ID returns ConcurrencyError before any detail
                // row is removed.
                if (iCmdExec == 0)
                {
                    trConn.Rollback();
                    trConn.Disconnect();
                    SeResult.Status = ServiceResultStatus.ConcurrencyError;
                    SeResult.Message = string.Format(Messages.MSG_CMN_W001, "基本工资策略", "停用");
                    return SeResult;
                }

                sbSql.Clear();
                // All detail rows of the strategy are deleted in the same transaction, but only
                // after the header update succeeded.
                sbSql.Append(@"Delete from TP_TAT_BasicSalaryDetail
                               Where BasicSalaryID = :BasicSalaryID");

                sqlPra = new OracleParameter[]
                                           {                                               
                                               new OracleParameter(":BasicSalaryID",OracleDbType.Int32, dfEntity.BasicSalaryID,ParameterDirection.Input)
                                           };

                // The delete count is added but not checked, so a strategy with no detail rows
                // still stops successfully.
                iCmdExec += trConn.ExecuteNonQuery(sbSql.ToString(), sqlPra);

                // The ValueFlag change and the detail deletion commit together.
                trConn.Commit();
                trConn.Disconnect();
                SeResult.Status = ServiceResultStatus.Success;
                SeResult.Message = string.Format(Messages.MSG_CMN_I001, "基本工资策略", "停用");
                return SeResult;
            }
            catch (Exception ex)
            {
                // On an exception after the header update, the rollback also restores ValueFlag.
                if (trConn.ConnState == ConnectionState.Open)
                {
                    trConn.Rollback();
                    trConn.Disconnect();
                }
                SeResult.Exception = ex;
                SeResult.Status = ServiceResultStatus.Exception;
                return SeResult;
            }
        }

        
        /// <summary>
        /// 基本工资策略审批验证
        /// </summary>
        /// <param name="trConn"></param>
        /// <param name="dfEntity"></param>
        /// <param name="userInfo"></param>
        /// <returns>0:Successful,-999:策略开始月不能小于系统结算月,-998:已存在相同开始日期的该类型策略</returns>
        public static int ValidationBasicSalary(IDBTransaction trConn, BasicSalaryEntity dfEntity, SUserInfo userInfo)
        {
            // Uses the caller's open transaction and never commits, rolls back or disconnects it;
            // the caller acts on the returned code.
            try
            {
                //策略开始月不能小于系统结算月
                StringBuilder sbSql = new StringBuilder();
                // Any TP_MST_SystemDate row of type 5 whose DateValue is on or after the requested
                // begin month fails the check. For example, DateValue in month 3 with
                // BeginAccountMonth in month 2 or month 3 returns a row and leads to -999;
                // BeginAccountMonth in month 4 passes.
                sbSql.Append(@"Select * from TP_MST_SystemDate
                           Where SystemDateType = 5
                           and  DateValue >= :BeginAccountMonth");
                OracleParameter[] sqlPra = new OracleParameter[]
                                    {                                      
                                       new OracleParameter(":BeginAccountMonth",OracleDbType.Date, dfEntity.BeginAccountMonth,ParameterDirection.Input)
                                    };

                DataTable dt = trConn.GetSqlResultToDt(sbSql.ToString(), sqlPra);

                if (dt.Rows.Count > 0)
                {
                    return -999;
                }

                //已存在相同开始日期的该类型策略
                sbSql.Clear();
                // The second check looks for strategies of the same SalaryType, BeginAccountMonth
                // and account that have AuditStatus 1 and ValueFlag 1. Stopped strategies
                // (ValueFlag 0) do not block, and a different begin month for the same type does
                // not block.
                sbSql.Append(@"Select * from TP_TAT_BasicSalary
                           Where SalaryType = :SalaryType
                           and BeginAccountMonth = :BeginAccountMonth
                           and AccountID=:AccountID
                           and AuditStatus = 1
                           and ValueFlag = 1");
                sqlPra = new OracleParameter[]
                                    {
                                       new OracleParameter(":SalaryType",OracleDbType.Int32, dfEntity.SalaryType,ParameterDirection.Input),
                                       new OracleParameter(":BeginAccountMonth",OracleDbType.Date, dfEntity.BeginAccountMonth,ParameterDirection.Input),                                      
                                       new OracleParameter(":AccountID",OracleDbType.Int32, userInfo.AccountID,ParameterDirection.Input)
                                    };

                dt = trConn.GetSqlResultToDt(sbSql.ToString(), sqlPra);

                // The -999 check runs first and returns early, so a request that fails both checks
                // reports only -999.
                if (dt.Rows.Count > 0)
                {
                    return -998;
                }
                else
                {
                    return 0;
                }
            }
            catch (Exception ex)
            {
                // Exceptions propagate to the caller, whose catch block performs the rollback.
                throw ex;
            }
        }
        /// <summary>
        /// 审批基本工资
        /// </summary>
        /// <param name="dfEntity"></param>
        /// <param name="userInfo"></param>
        /// <returns> 0: Successful</returns>
        public static ServiceResultEntity AuditBasicSalary(BasicSalaryEntity dfEntity, SUserInfo userInfo)
        {
            // Holds the validation code first, then the update's affected row count.
            int iCmdExec = 0;

            IDBTransaction trConn = ClsDbFactory.CreateDBTransaction(DataManager.WarehouseDatabaseType,
                                                DataManager.ConnectionString);

            ServiceResultEntity SeResult = new ServiceResultEntity();
            try
            {
                trConn.Connect();

                #region 审批验证
                // Validation runs only when the requested status equals the Approved value. Any
                // other status change skips both checks and goes straight to the update.
                if (dfEntity.AuditStatus ==
                                Convert.ToInt32(AuditStatus.Approved))
                {
                    // Validation reads through the same transaction before any write, so its
                    // results and the update below run in one unit.
                    iCmdExec = ValidationBasicSalary(trConn, dfEntity, userInfo);

                    if (iCmdExec != 0)
                    {
                        trConn.Rollback();
                        trConn.Disconnect();

                        SeResult.Status = ServiceResultStatus.Warning;
                        // The negative code is passed back in OtherStatus so callers can tell the
                        // two failures apart without reading Message.
                        SeResult.OtherStatus = iCmdExec;
                        if (iCmdExec == -999)
                        {
                            SeResult.Message = "策略开始月不能小于系统结算月!";
                        }
                        else if (iCmdExec == -998)
                        {
                            SeResult.Message = "已存在相同开始日期的该类型策略!";
                        }
                        // Validation failures return Warning, not ConcurrencyError, and the header
                        // is left unchanged.
                        return SeResult;
                    }
                }

                #endregion

                // The audit date comes from CommonModuleLogic.GetAccountDate, read through this
                // transaction and the user's info.
                DateTime currentDate = CommonModuleLogic.CommonModuleLogic.GetAccountDate(trConn, userInfo);

                StringBuilder sbSql = new StringBuilder();
                // Writes the requested status, the auditing user and the account date. The
                // OPTimeStamp match rejects a record changed since the caller read it.
                sbSql.Append(@"Update TP_TAT_BasicSalary
                               Set AuditStatus=:AuditStatus,
                                   Auditor=:Auditor,
                                   AuditlDate=:AuditlDate
                             Where BasicSalaryID=:BasicSalaryID
                               And OPTimeStamp=:OPTimeStamp");
                OracleParameter[] sqlPra = new OracleParameter[]
                                           {
                                               new OracleParameter(":AuditStatus",OracleDbType.Int32, dfEntity.AuditStatus,ParameterDirection.Input),
                                               new OracleParameter(":Auditor",OracleDbType.Int32, userInfo.UserID,ParameterDirection.Input),
                                               new OracleParameter(":AuditlDate",OracleDbType.Date, currentDate,ParameterDirection.Input),
                                               new OracleParameter(":BasicSalaryID",OracleDbType.Int32, dfEntity.BasicSalaryID,ParameterDirection.Input),
                                               new OracleParameter(":OPTimeStamp",OracleDbType.TimeStamp, dfEntity.OPTimeStamp,ParameterDirection.Input)
                                           };

                iCmdExec = trConn.ExecuteNonQuery(sbSql.ToString(), sqlPra);

                // Zero rows means the timestamp was stale or the ID unknown; this is reported as
                // ConcurrencyError, separate from the validation warnings above.
                if (iCmdExec == 0)
                {
                    trConn.Rollback();
                    trConn.Disconnect();
                    SeResult.Status = ServiceResultStatus.ConcurrencyError;
                    SeResult.Message = string.Format(Messages.MSG_CMN_W001, "基本工资策略", "审批");
                    return SeResult;
                }

                // Validation and the status change are committed together, so a passed check
                // always belongs to the update it guarded.
                trConn.Commit();
                trConn.Disconnect();
                SeResult.Status = ServiceResultStatus.Success;
                SeResult.Message = string.Format(Messages.MSG_CMN_I001, "基本工资策略", "审批");
                return SeResult;
            }
            catch (Exception ex)
            {
                // Rollback only when the connection is open; the exception, including one from
                // ValidationBasicSalary, is returned in the result.
                if (trConn.ConnState == ConnectionState.Open)
                {
                    trConn.Rollback();
                    trConn.Disconnect();
                }
                SeResult.Exception = ex;
                SeResult.Status = ServiceResultStatus.Exception;
                return SeResult;
            }
        }

        
        #endregion
    }
}
