/*
 * Creates, edits, approves and stops defect-fine strategies in the Oracle table TP_TAT_DefectFine,
 * and maintains their per-job, per-goods fine rows in TP_TAT_DefectFineDetail. Each method that
 * builds its own IDBTransaction connects, runs parameterized SQL, then either commits or rolls
 * back, disconnects, and reports the outcome through ServiceResultEntity's Status, Message and
 * Exception instead of throwing. Update, audit and stop put OPTimeStamp in the WHERE clause, so a
 * row changed since the caller read it is left alone and the zero row count becomes
 * ConcurrencyError. AuditDefectFine runs ValidationDefectFine on its own open transaction before
 * approving. EditDefectFineDetail replays a caller's DataSet edits according to each row's
 * RowState.
 */
using System;
using System.Data;
using System.Text;
using Oracle.DataAccess.Client;
using Brisalin.LANLEVO.PRD.Basics.DataAccess;
using Brisalin.LANLEVO.PRD.Basics.BaseResources;
using Brisalin.LANLEVO.PRD.Service.CommonModuleLogic;
using Brisalin.LANLEVO.PRD.WCF.DataModels;
using Constant = Brisalin.LANLEVO.PRD.Basics.BaseResources.Constant;

namespace Brisalin.LANLEVO.PRD.Service.TATModuleLogic 
{
    public partial class TATModuleLogicDAL 
    {
        #region 保存缺陷扣罚策略
        /// <summary>
        /// 保存缺陷扣罚策略
        /// </summary>
        /// <param name="dfEntity">缺陷扣罚策略</param>
        /// <param name="userInfo">操作者信息</param>
        /// <returns>服务端处理结果</returns>
        public static ServiceResultEntity AddDefectFine(DefectFineEntity dfEntity, Service.DataModels.SUserInfo userInfo)
        {
            // count holds the rows written by the master insert and decides commit or rollback;
            // detailCount holds the rows copied from another strategy.
            int count = 0;
            int detailCount = 0;

            // The transaction object is created outside the try block so that the catch block can
            // still read its ConnState and roll back.
            IDBTransaction tr = ClsDbFactory.CreateDBTransaction(DataBaseType.Oracle, DataManager.ConnectionString);
            ServiceResultEntity serviceResult = new ServiceResultEntity();
            try
            {
                tr.Connect();

                StringBuilder sqlCmd = new StringBuilder();
                
                sqlCmd.Clear();
                // The new key is drawn from the sequence before any insert so that the same value
                // can key both the master row and any copied detail rows.
                sqlCmd.Append("select SEQ_TAT_DefectFine_ID.nextval from dual");
                // GetSqlResultToStr returns the sequence value as text, and Convert.ToInt32 turns
                // it back into the integer ID bound below.
                int defectFineID = Convert.ToInt32(tr.GetSqlResultToStr(sqlCmd.ToString(), null));

                sqlCmd.Clear();
                // AuditStatus comes from the entity as sent by the caller, while AccountID,
                // CreateUserID and UpdateUserID come from userInfo, so a new strategy is owned by
                // the creating user's account.
                sqlCmd.Append("Insert into TP_TAT_DefectFine\r\n                               (DefectFineID,DefectFineName,SalaryType,DefectFine,FineType,Coefficient,\r\n                               BeginAccountMonth,Remarks,AuditStatus,AccountID,CreateUserID,UpdateUserID)\r\n                               Values\r\n                               (:DefectFineID,:DefectFineName,:SalaryType,:DefectFine,:FineType,:Coefficient,\r\n                               :BeginAccountMonth,:Remarks,:AuditStatus,:AccountID,:CreateUserID,:UpdateUserID)");
                // The entries follow the order of the placeholders in the statement; keep the two
                // aligned when adding or removing a column.
                OracleParameter[] ospPara = {
                                                new OracleParameter(":DefectFineID",OracleDbType.Int32,defectFineID,ParameterDirection.Input),
                                                new OracleParameter(":DefectFineName",OracleDbType.NVarchar2,dfEntity.DefectFineName,ParameterDirection.Input),
                                                new OracleParameter(":SalaryType",OracleDbType.Int32,dfEntity.SalaryType,ParameterDirection.Input),
                                                new OracleParameter(":DefectFine",OracleDbType.Int32,dfEntity.DefectFine,ParameterDirection.Input),
                                                new OracleParameter(":FineType",OracleDbType.Int32,dfEntity.FineType,ParameterDirection.Input),
                                                new OracleParameter(":Coefficient",OracleDbType.Decimal,dfEntity.Coefficient,ParameterDirection.Input),
                                                new OracleParameter(":BeginAccountMonth",OracleDbType.Date,dfEntity.BeginAccountMonth,ParameterDirection.Input),
                                                new OracleParameter(":Remarks",OracleDbType.NVarchar2,dfEntity.Remarks,ParameterDirection.Input),
                                                new OracleParameter(":AuditStatus",OracleDbType.Int32,dfEntity.AuditStatus,ParameterDirection.Input),
                                                new OracleParameter(":AccountID",OracleDbType.Int32,userInfo.AccountID,ParameterDirection.Input),
                                                new OracleParameter(":CreateUserID",OracleDbType.Int32,userInfo.UserID,ParameterDirection.Input),
                                                new OracleParameter(":UpdateUserID",OracleDbType.Int32,userInfo.UserID,ParameterDirection.Input),
                                            };
                count = tr.ExecuteNonQuery(sqlCmd.ToString(), ospPara);

                // A non-zero CopyId names an existing strategy whose detail rows are cloned onto
                // the new one. For example, with CopyId 12 and a new ID of 40, each detail row of
                // 12 is inserted again with DefectFineID 40, the same JobsID, GoodsID, FineAmount
                // and AccountID, and the current user as creator and updater.
                if (dfEntity.CopyId != 0)
                {
                    sqlCmd.Clear();
                    // AccountID is copied from the source detail rows here, not taken from
                    // userInfo as the master insert does.
                    sqlCmd.Append("Insert into TP_TAT_DefectFineDetail\r\n                               (DefectFineID,JobsID,GoodsID,FineAmount,AccountID,CreateUserID,UpdateUserID)\r\n                               Select :DefectFineID,JobsID,GoodsID,FineAmount,AccountID,:CreateUserID,:UpdateUserID\r\n                               From TP_TAT_DefectFineDetail Where DefectFineID = :CopyDefectFineID");
                    OracleParameter[] ospParaDetail = {
                                                new OracleParameter(":DefectFineID",OracleDbType.Int32,defectFineID,ParameterDirection.Input),
                                                new OracleParameter(":CreateUserID",OracleDbType.Int32,userInfo.UserID,ParameterDirection.Input),
                                                new OracleParameter(":UpdateUserID",OracleDbType.Int32,userInfo.UserID,ParameterDirection.Input),
                                                new OracleParameter(":CopyDefectFineID",OracleDbType.Int32,dfEntity.CopyId,ParameterDirection.Input),
                                            };
                    detailCount = tr.ExecuteNonQuery(sqlCmd.ToString(), ospParaDetail);
                }

                // The copy above runs in the same transaction, so rolling back when the master
                // insert wrote no row also discards any copied detail rows.
                if (count == 0)
                {
                    tr.Rollback();
                    tr.Disconnect();
                    serviceResult.Status = Constant.ServiceResultStatus.NoData;
                    // Messages.MSG_CMN_W001 and MSG_CMN_I001 are format strings filled with the
                    // entity name and the action; each method in this class passes its own action
                    // word.
                    serviceResult.Message = string.Format(Messages.MSG_CMN_W001, "缺陷扣罚策略", "新建");
                }
                else
                {
                    // Commit happens only after both the master insert and the optional detail
                    // copy have run, so a new strategy and its copied details appear together.
                    tr.Commit();
                    tr.Disconnect();
                    serviceResult.Status = Constant.ServiceResultStatus.Success;
                    serviceResult.Message = string.Format(Messages.MSG_CMN_I001, "缺陷扣罚策略", "新建");
                }
                return serviceResult;
            }
            catch (Exception ex)
            {
                // Rollback is attempted only while the connection is still open. A failure in
                // Connect itself leaves nothing to roll back, and only the Exception status and the
                // exception are returned.
                if (tr.ConnState == ConnectionState.Open)
                {
                    tr.Rollback();
                    tr.Disconnect();
                }

                // Message is not set on this path, so callers must read Exception and the
                // Exception status to learn what failed.
                serviceResult.Exception = ex;
                serviceResult.Status = Constant.ServiceResultStatus.Exception;

                return serviceResult;
            }
        }
        #endregion

        #region 修改缺陷扣罚策略
        /// <summary>
        /// 修改缺陷扣罚策略
        /// </summary>
        /// <param name="dfEntity">缺陷扣罚策略</param>
        /// <param name="userInfo">操作者信息</param>
        /// <returns>服务端处理结果</returns>
        public static ServiceResultEntity UpdateDefectFine(DefectFineEntity dfEntity, Service.DataModels.SUserInfo userInfo)
        {
            int count = 0; 
            IDBTransaction tr = ClsDbFactory.CreateDBTransaction(DataBaseType.Oracle, DataManager.ConnectionString);
            ServiceResultEntity serviceResult = new ServiceResultEntity();
            try
            {
                tr.Connect();

                StringBuilder sqlCmd = new StringBuilder();
                // Only the descriptive columns and UpdateUserID are rewritten; AuditStatus,
                // AccountID and ValueFlag are untouched. Matching on OPTimeStamp as well as
                // DefectFineID makes this an optimistic-concurrency check against the value the
                // caller last read.
                sqlCmd.Append("Update TP_TAT_DefectFine\r\n                               Set DefectFineName=:DefectFineName,\r\n                                   SalaryType=:SalaryType,\r\n                                   DefectFine=:DefectFine,\r\n                                   FineType=:FineType,\r\n                                   Coefficient=:Coefficient,\r\n                                   BeginAccountMonth=:BeginAccountMonth,\r\n                                   Remarks=:Remarks,\r\n                                   UpdateUserID=:UpdateUserID\r\n                             Where DefectFineID=:DefectFineID\r\n                               And OPTimeStamp=:OPTimeStamp");

                // OPTimeStamp is bound as an Oracle TimeStamp and must carry exactly the value
                // loaded with the entity, or the WHERE clause matches nothing.
                OracleParameter[] ospPara = {
                                                new OracleParameter(":DefectFineName",OracleDbType.NVarchar2,dfEntity.DefectFineName,ParameterDirection.Input),
                                                new OracleParameter(":SalaryType",OracleDbType.Int32,dfEntity.SalaryType,ParameterDirection.Input),
                                                new OracleParameter(":DefectFine",OracleDbType.Int32,dfEntity.DefectFine,ParameterDirection.Input),
                                                new OracleParameter(":FineType",OracleDbType.Int32,dfEntity.FineType,ParameterDirection.Input),
                                                new OracleParameter(":Coefficient",OracleDbType.Decimal,dfEntity.Coefficient,ParameterDirection.Input),
                                                new OracleParameter(":BeginAccountMonth",OracleDbType.Date,dfEntity.BeginAccountMonth,ParameterDirection.Input),
                                                new OracleParameter(":Remarks",OracleDbType.NVarchar2,dfEntity.Remarks,ParameterDirection.Input),
                                                new OracleParameter(":UpdateUserID",OracleDbType.Int32,userInfo.UserID,ParameterDirection.Input),
                                                new OracleParameter(":DefectFineID",OracleDbType.Int32,dfEntity.DefectFineID,ParameterDirection.Input),
                                                new OracleParameter(":OPTimeStamp",OracleDbType.TimeStamp,dfEntity.OPTimeStamp,ParameterDirection.Input),
                                            };
                count = tr.ExecuteNonQuery(sqlCmd.ToString(), ospPara);

                // Zero rows means the ID no longer exists or OPTimeStamp no longer matches; both
                // cases are reported as ConcurrencyError rather than NoData.
                if (count == 0)
                {
                    tr.Rollback();
                    tr.Disconnect();
                    serviceResult.Status = Constant.ServiceResultStatus.ConcurrencyError;
                    serviceResult.Message = string.Format(Messages.MSG_CMN_W001, "缺陷扣罚策略", "修改");
                }
                else
                {
                    tr.Commit();
                    tr.Disconnect();
                    serviceResult.Status = Constant.ServiceResultStatus.Success;
                    serviceResult.Message = string.Format(Messages.MSG_CMN_I001, "缺陷扣罚策略", "修改");
                }
                return serviceResult;
            }
            catch (Exception ex)
            {
                if (tr.ConnState == ConnectionState.Open)
                {
                    tr.Rollback();
                    tr.Disconnect();
                }

                serviceResult.Exception = ex;
                serviceResult.Status = Constant.ServiceResultStatus.Exception;

                return serviceResult;
            }
        }
        #endregion

        #region 审批验证
        /// <summary>
        /// Runs on the caller's already open transaction and never commits, rolls back or
        /// disconnects it. It returns 0 when both checks pass, -999 when the first check finds a
        /// row and -998 when the second does. The checks run in that order, so -999 wins when both
        /// would apply.
        /// </summary>
        public static int ValidationDefectFine(IDBTransaction trConn, DefectFineEntity dfEntity, Service.DataModels.SUserInfo userInfo)
        {
            //判断修改是否合法
            try
            {
                StringBuilder sqlCmd = new StringBuilder();
                // Any TP_MST_SystemDate row of type 5 whose DateValue is on or after
                // BeginAccountMonth blocks approval. For example, a DateValue on the last day of a
                // month matches a BeginAccountMonth on the first day of that same month, so the
                // result is -999; a BeginAccountMonth in the following month finds no row and
                // passes.
                sqlCmd.Append("Select * from TP_MST_SystemDate\r\n                           Where SystemDateType = 5\r\n                           and  DateValue >= :BeginAccountMonth");
                OracleParameter[] ospPara = {
                    new OracleParameter(":BeginAccountMonth",OracleDbType.Date,dfEntity.BeginAccountMonth,ParameterDirection.Input),
                    };
                DataTable dt = trConn.GetSqlResultToDt(sqlCmd.ToString(), ospPara);
                // Only the presence of a row matters here, not how many rows there are or what
                // they contain.
                if (dt.Rows.Count != 0)
                {
                    return -999;
                }
                
                //验证同一开始月、同结算类型、同扣罚类型下，是否已经存在已审批且有效的策略
                sqlCmd.Clear();
                // A second strategy counts as a duplicate when it is in the same account with the
                // same SalaryType, BeginAccountMonth and DefectFine, and also has AuditStatus 1
                // and ValueFlag 1. FineType is not part of this match.
                sqlCmd.Append("Select * from TP_TAT_DefectFine\r\n                           Where SalaryType = :SalaryType\r\n                           and BeginAccountMonth = :BeginAccountMonth\r\n                           and AccountID=:AccountID\r\n                           and DefectFine=:DefectFine\r\n                           and AuditStatus = 1\r\n                           and ValueFlag = 1");
                OracleParameter[] ospParaEx = {
                    new OracleParameter(":SalaryType",OracleDbType.Int32,dfEntity.SalaryType,ParameterDirection.Input),
                    new OracleParameter(":BeginAccountMonth",OracleDbType.Date,dfEntity.BeginAccountMonth,ParameterDirection.Input),
                    new OracleParameter(":AccountID",OracleDbType.Int32,userInfo.AccountID,ParameterDirection.Input),
                    new OracleParameter(":DefectFine",OracleDbType.Int32,dfEntity.DefectFine,ParameterDirection.Input),
                    };
                DataTable dataTable = trConn.GetSqlResultToDt(sqlCmd.ToString(), ospParaEx);
                if (dataTable.Rows.Count != 0)
                {
                    return -998;
                }

                return 0;
            }
            catch (Exception ex)
            {
                // Errors propagate to the caller, whose own catch block performs the rollback and
                // disconnect.
                throw ex;
            }
        }
        #endregion

        #region 审批缺陷扣罚策略
        /// <summary>
        /// 审批缺陷扣罚策略
        /// </summary>
        /// <param name="dfEntity">缺陷扣罚策略</param>
        /// <param name="userInfo">操作者信息</param>
        /// <returns>服务端处理结果</returns>
        public static ServiceResultEntity AuditDefectFine(DefectFineEntity dfEntity, Service.DataModels.SUserInfo userInfo)
        {
            int count = 0;
            IDBTransaction tr = ClsDbFactory.CreateDBTransaction(DataBaseType.Oracle, DataManager.ConnectionString);
            ServiceResultEntity serviceResult = new ServiceResultEntity();
            try
            {
                tr.Connect();
                //审批时，判断该策略开始时间是否小于等于结算日时间
                if (dfEntity.AuditStatus == Convert.ToInt32(Constant.AuditStatus.Approved))
                {
                    // count first holds ValidationDefectFine's result code and is later reused for
                    // the update's row count.
                    count = ValidationDefectFine(tr, dfEntity, userInfo);
                    if (count != 0)
                    {
                        tr.Rollback();
                        tr.Disconnect();

                        // The raw code is also put in OtherStatus so callers can tell which check
                        // failed; Message is filled only for the two codes ValidationDefectFine
                        // returns.
                        serviceResult.Status = Constant.ServiceResultStatus.Warning;
                        serviceResult.OtherStatus = count;
                        if (count == -999)
                        {
                            serviceResult.Message = "策略开始月不能小于系统结算月!";
                        }
                        else if (count == -998)
                        {
                            serviceResult.Message = "已存在相同开始日期的该类型策略!";
                        }
                        return serviceResult;
                    }
                }
                // The audit date written below comes from GetAccountDate, read through this same
                // transaction, rather than from the machine clock.
                DateTime accountTime = CommonModuleLogic.CommonModuleLogic.GetAccountDate(tr, userInfo);

                StringBuilder sqlCmd = new StringBuilder();
                // AuditlDate is the column name as it stands. Auditor is set to the current user,
                // and OPTimeStamp guards against a concurrent edit just as it does in
                // UpdateDefectFine.
                sqlCmd.Append("Update TP_TAT_DefectFine\r\n                               Set AuditStatus=:AuditStatus,\r\n                                   Auditor=:Auditor,\r\n                                   AuditlDate=:AuditlDate\r\n                             Where DefectFineID=:DefectFineID\r\n                               And OPTimeStamp=:OPTimeStamp");

                OracleParameter[] ospPara = {
                                                new OracleParameter(":AuditStatus",OracleDbType.Int32,dfEntity.AuditStatus,ParameterDirection.Input),
                                                new OracleParameter(":Auditor",OracleDbType.Int32,userInfo.UserID,ParameterDirection.Input),
                                                new OracleParameter(":AuditlDate",OracleDbType.Date,accountTime,ParameterDirection.Input),
                                                new OracleParameter(":DefectFineID",OracleDbType.Int32,dfEntity.DefectFineID,ParameterDirection.Input),
                                                new OracleParameter(":OPTimeStamp",OracleDbType.TimeStamp,dfEntity.OPTimeStamp,ParameterDirection.Input),
                                            };
                count = tr.ExecuteNonQuery(sqlCmd.ToString(), ospPara);

                // As in UpdateDefectFine, zero rows means a stale OPTimeStamp or a missing ID, and
                // nothing is committed.
                if (count == 0)
                {
                    tr.Rollback();
                    tr.Disconnect();
                    serviceResult.Status = Constant.ServiceResultStatus.ConcurrencyError;
                    serviceResult.Message = string.Format(Messages.MSG_CMN_W001, "缺陷扣罚策略", "审批");
                }
                else
                {
                    tr.Commit();
                    tr.Disconnect();
                    serviceResult.Status = Constant.ServiceResultStatus.Success;
                    serviceResult.Message = string.Format(Messages.MSG_CMN_I001, "缺陷扣罚策略", "审批");
                }
                return serviceResult;
            }
            catch (Exception ex)
            {
                if (tr.ConnState == ConnectionState.Open)
                {
                    tr.Rollback();
                    tr.Disconnect();
                }

                serviceResult.Exception = ex;
                serviceResult.Status = Constant.ServiceResultStatus.Exception;

                return serviceResult;
            }
        }
        #endregion

        #region 停用缺陷扣罚策略
        /// <summary>
        /// 停用缺陷扣罚策略
        /// </summary>
        /// <param name="dfEntity">缺陷扣罚策略</param>
        /// <param name="userInfo">操作者信息</param>
        /// <returns>服务端处理结果</returns>
        public static ServiceResultEntity StopDefectFine(DefectFineEntity dfEntity, Service.DataModels.SUserInfo userInfo)
        {
            int count = 0;
            IDBTransaction tr = ClsDbFactory.CreateDBTransaction(DataBaseType.Oracle, DataManager.ConnectionString);
            ServiceResultEntity serviceResult = new ServiceResultEntity();
            try
            {
                tr.Connect();
                DateTime accountTime = CommonModuleLogic.CommonModuleLogic.GetAccountDate(tr, userInfo);

                StringBuilder sqlCmd = new StringBuilder();
                // Stopping only clears ValueFlag, keeping the master row. Once it is 0, this
                // strategy no longer matches the ValueFlag = 1 condition in ValidationDefectFine's
                // duplicate check.
                sqlCmd.Append("Update TP_TAT_DefectFine\r\n                               Set ValueFlag = 0\r\n                             Where DefectFineID=:DefectFineID\r\n                               And OPTimeStamp=:OPTimeStamp");

                OracleParameter[] ospPara = {
                                                new OracleParameter(":DefectFineID",OracleDbType.Int32,dfEntity.DefectFineID,ParameterDirection.Input),
                                                new OracleParameter(":OPTimeStamp",OracleDbType.TimeStamp,dfEntity.OPTimeStamp,ParameterDirection.Input),
                                            };
                count = tr.ExecuteNonQuery(sqlCmd.ToString(), ospPara);

                // The early return keeps the detail rows intact when the master row could not be
                // stopped.
                if (count == 0)
                {
                    tr.Rollback();
                    tr.Disconnect();
                    serviceResult.Status = Constant.ServiceResultStatus.ConcurrencyError;
                    serviceResult.Message = string.Format(Messages.MSG_CMN_W001, "缺陷扣罚策略", "停用");
                    return serviceResult;
                }

                sqlCmd.Clear();
                // All detail rows of the stopped strategy are deleted in the same transaction. A
                // strategy with no detail rows deletes nothing and still commits.
                sqlCmd.Append("Delete from TP_TAT_DefectFineDetail\r\n                               Where DefectFineId = :DefectFineID");
                OracleParameter[] ospParaDetail = {
                                                new OracleParameter(":DefectFineID",OracleDbType.Int32,dfEntity.DefectFineID,ParameterDirection.Input),
                                            };
                count += tr.ExecuteNonQuery(sqlCmd.ToString(), ospParaDetail);

                // Success depends only on the earlier master update; the number of deleted detail
                // rows does not affect the outcome.
                tr.Commit();
                tr.Disconnect();
                serviceResult.Status = Constant.ServiceResultStatus.Success;
                serviceResult.Message = string.Format(Messages.MSG_CMN_I001, "缺陷扣罚策略", "停用");

                return serviceResult;
            }
            catch (Exception ex)
            {
                if (tr.ConnState == ConnectionState.Open)
                {
                    tr.Rollback();
                    tr.Disconnect();
                }

                serviceResult.Exception = ex;
                serviceResult.Status = Constant.ServiceResultStatus.Exception;

                return serviceResult;
            }
        }
        #endregion

        #region 保存扣罚策略明细
        /// <summary>
        /// 保存扣罚策略明细
        /// </summary>
        /// <param name="DefectFineID">主表ID</param>
        /// <param name="dsSourse">源数据</param>
        /// <param name="userInfo">操作者信息</param>
        /// <returns>服务端处理结果</returns>
        public static ServiceResultEntity EditDefectFineDetail(int DefectFineID, DataSet dsSourse, Service.DataModels.SUserInfo userInfo)
        {
            int count = 0;
            IDBTransaction tr = ClsDbFactory.CreateDBTransaction(DataBaseType.Oracle, DataManager.ConnectionString);
            ServiceResultEntity serviceResult = new ServiceResultEntity();
            try
            {
                tr.Connect();
                StringBuilder sqlCmd = new StringBuilder();
                
                // Only Deleted rows of the first table are acted on, and each one removes every
                // detail row for that JobsId under DefectFineID, whatever the goods. The Original
                // version is read because a deleted DataRow's current values cannot be accessed.
                DataTable dts = dsSourse.Tables[0];
                // The job-level deletes run before the second table is processed, so detail rows
                // inserted below for a job that was deleted here are written after the delete and
                // remain.
                foreach (DataRow row in dts.Rows)
                {
                    if (row.RowState == DataRowState.Deleted)
                    {
                        sqlCmd.Clear();
                        sqlCmd.Append("Delete From TP_TAT_DefectFineDetail\r\n                                       Where DefectFineID = :DefectFineID \r\n                                       and JobsID = :JobsID");
                        OracleParameter[] ospPara = {
                                                new OracleParameter(":DefectFineID",OracleDbType.Int32,DefectFineID,ParameterDirection.Input),
                                                new OracleParameter(":JobsID",OracleDbType.Int32,row["JobsId",DataRowVersion.Original],ParameterDirection.Input),
                                            };
                        count += tr.ExecuteNonQuery(sqlCmd.ToString(), ospPara);
                    }
                }                

                // Rows of the second table stand for single job-and-goods pairs, and RowState
                // picks the statement: Added inserts, Modified updates, Deleted deletes. Unchanged
                // rows send nothing.
                DataTable dtd = dsSourse.Tables[1];
                foreach (DataRow row in dtd.Rows)
                {
                    if (row.RowState == DataRowState.Added)
                    {
                        // Added rows lacking JobsId or GoodsID are skipped with no error or
                        // warning. FineAmount is not checked and is passed on even when it is
                        // DBNull.
                        if (row["JobsId"] == DBNull.Value || row["GoodsID"] == DBNull.Value )
                        {
                            continue;
                        }
                        sqlCmd.Clear();
                        sqlCmd.Append("Insert into TP_TAT_DefectFineDetail(DefectFineID,JobsID,GoodsID,\r\n                                            FineAmount,AccountID,CreateUserID,UpdateUserID)\r\n                                       Values(:DefectFineID,:JobsID,:GoodsID,\r\n                                            :FineAmount,:AccountID,:CreateUserID,:UpdateUserID)");
                        // DefectFineID comes from the method argument, not from the row, so every
                        // inserted detail row is attached to the strategy the caller names.
                        OracleParameter[] ospPara = {
                                                new OracleParameter(":DefectFineID",OracleDbType.Int32,DefectFineID,ParameterDirection.Input),
                                                new OracleParameter(":JobsID",OracleDbType.Int32,row["JobsId"],ParameterDirection.Input),
                                                new OracleParameter(":GoodsID",OracleDbType.Int32,row["GoodsID"],ParameterDirection.Input),
                                                new OracleParameter(":FineAmount",OracleDbType.Decimal,row["FineAmount"],ParameterDirection.Input),
                                                new OracleParameter(":AccountID",OracleDbType.Int32,userInfo.AccountID,ParameterDirection.Input),
                                                new OracleParameter(":CreateUserID",OracleDbType.Int32,userInfo.UserID,ParameterDirection.Input),
                                                new OracleParameter(":UpdateUserID",OracleDbType.Int32,userInfo.UserID,ParameterDirection.Input),
                                            };
                        count += tr.ExecuteNonQuery(sqlCmd.ToString(), ospPara);
                    }
                    else if (row.RowState == DataRowState.Modified)
                    {
                        sqlCmd.Clear();
                        // Only FineAmount and UpdateUserID change. The row is located by the
                        // current JobsId and GoodsID values, and an update that matches no row is
                        // not treated as an error.
                        sqlCmd.Append("Update TP_TAT_DefectFineDetail\r\n                                       Set FineAmount = :FineAmount,\r\n                                           UpdateUserID = :UpdateUserID\r\n                                       Where DefectFineID = :DefectFineID and JobsID = :JobsID and GoodsID = :GoodsID");
                        OracleParameter[] ospPara = {
                                                new OracleParameter(":FineAmount",OracleDbType.Decimal,row["FineAmount"],ParameterDirection.Input),
                                                new OracleParameter(":UpdateUserID",OracleDbType.Int32,userInfo.UserID,ParameterDirection.Input),
                                                new OracleParameter(":DefectFineID",OracleDbType.Int32,DefectFineID,ParameterDirection.Input),
                                                new OracleParameter(":JobsID",OracleDbType.Int32,row["JobsId"],ParameterDirection.Input),
                                                new OracleParameter(":GoodsID",OracleDbType.Int32,row["GoodsID"],ParameterDirection.Input),
                                            };
                        count += tr.ExecuteNonQuery(sqlCmd.ToString(), ospPara);                        
                    }
                    else if (row.RowState == DataRowState.Deleted)
                    {
                        sqlCmd.Clear();
                        // Deleted goods rows are located by their Original JobsId and GoodsId
                        // values, since current values are unavailable on deleted rows.
                        sqlCmd.Append("Delete From TP_TAT_DefectFineDetail\r\n                                       Where DefectFineID = :DefectFineID \r\n                                       and JobsID = :JobsID\r\n                                       and GoodsID = :GoodsID");
                        OracleParameter[] ospPara = {
                                                new OracleParameter(":DefectFineID",OracleDbType.Int32,DefectFineID,ParameterDirection.Input),
                                                new OracleParameter(":JobsID",OracleDbType.Int32,row["JobsId",DataRowVersion.Original],ParameterDirection.Input),
                                                new OracleParameter(":GoodsID",OracleDbType.Int32,row["GoodsId",DataRowVersion.Original],ParameterDirection.Input),
                                            };
                        count += tr.ExecuteNonQuery(sqlCmd.ToString(), ospPara);
                    }
                }

                // Commit follows once every row has been processed, with no check on count, so a
                // DataSet with no pending changes still returns Success.
                tr.Commit();
                tr.Disconnect();
                serviceResult.Status = Constant.ServiceResultStatus.Success;
                serviceResult.Message = string.Format(Messages.MSG_CMN_I001, "缺陷扣罚策略明细", "保存");

                return serviceResult;
            }
            catch (Exception ex)
            {
                // Any failing statement in either loop lands here, and the rollback undoes every
                // change made earlier in this call, so the detail rows are saved either all
                // together or not at all.
                if (tr.ConnState == ConnectionState.Open)
                {
                    tr.Rollback();
                    tr.Disconnect();
                }

                serviceResult.Exception = ex;
                serviceResult.Status = Constant.ServiceResultStatus.Exception;

                return serviceResult;
            }
        }
        #endregion
    }
}
