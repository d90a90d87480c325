/*
 * Saves administration detail rows and runs the lifecycle of manager salary policies in Oracle:
 * create (optionally by copying another policy), edit, approve and stop. Every method except
 * ValidationManagerSalary opens its own transaction from ClsDbFactory, runs parameterized SQL
 * through it, then commits or rolls back and disconnects before returning a ServiceResultEntity.
 * Create and edit pass that same open transaction to EditManagers, so detail changes commit or
 * roll back together with the policy header. Header updates match on ManagerSalaryID plus
 * OPTimeStamp, so a zero row count becomes ConcurrencyError. Approval first runs
 * ValidationManagerSalary inside the caller's transaction and turns its negative codes into
 * Warning results.
 */
using System;
using System.Linq;
using System.Text;
using System.Data;
using Oracle.DataAccess.Client;
using Brisalin.LANLEVO.PRD.Basics.BaseResources;
using Brisalin.LANLEVO.PRD.Basics.DataAccess;
using Brisalin.LANLEVO.PRD.Basics.BaseResources.Constant;
using Brisalin.LANLEVO.PRD.WCF.DataModels;
using Brisalin.LANLEVO.PRD.Service.DataModels;
using Brisalin.LANLEVO.PRD.Service.CommonModuleLogic;

namespace Brisalin.LANLEVO.PRD.Service.TATModuleLogic
{
    /// <summary>
    /// 考勤管理模块-考勤作业模块-数据逻辑层
    /// </summary>
    public partial class TATModuleLogicDAL
    {
        /// <summary>
        /// 编辑行政考核明细数据
        /// </summary>
        public static ServiceResultEntity EditAdminDetail(int AdministrationID, DataSet dsSourse, SUserInfo userInfo)
        {
            // The first table of dsSourse is read as a change log: each row's RowState chooses
            // insert, update or delete, and Unchanged rows issue no SQL. Every statement runs in
            // one transaction, so a failure on any row undoes the whole save. The returned status
            // depends only on whether an exception occurred; the summed row count in iRslt does
            // not change it.
            int iRslt = 0;
            // Created before the try block so the catch can check ConnState and roll back the same
            // transaction.
            IDBTransaction trConn = ClsDbFactory.CreateDBTransaction(DataBaseType.Oracle, DataManager.ConnectionString);
            ServiceResultEntity resultEntity = new ServiceResultEntity();

            try
            {
                //开始事务
                trConn.Connect();

                // One builder is shared by all rows; each branch clears it before appending, so
                // SQL from the previous row is never carried over.
                StringBuilder sbSql = new StringBuilder();

                //编辑考核明细数据
                DataTable dtSource = dsSourse.Tables[0];
                // Rows must still carry their RowState here. If AcceptChanges ran on the DataSet
                // before this call, every row is Unchanged and nothing is written.
                foreach (DataRow dr in dtSource.Rows)
                {
                    if (dr.RowState == DataRowState.Added)
                    {
                        // Null BaseAmount and IsEnd are replaced with 0 in the DataRow itself, so
                        // the caller's DataSet is changed as well and the insert never binds null
                        // for these two columns.
                        if (dr["BaseAmount"] == DBNull.Value)
                        {
                            dr["BaseAmount"] = 0;
                        }

                        if (dr["IsEnd"] == DBNull.Value)
                        {
                            dr["IsEnd"] = 0;
                        }

                        sbSql.Clear();
                        sbSql.Append(@"Insert into TP_TAT_AdminDetail(AdministrationID,JobsID,BaseAmount,
                                            IsEnd,AccountID,CreateUserID,UpdateUserID)
                                       Values(:AdministrationID,:JobsID,:BaseAmount,
                                            :IsEnd,:AccountID,:CreateUserID,:UpdateUserID)");

                        // AdministrationID comes from the method argument rather than the row, so
                        // every inserted detail is attached to the same administration record. The
                        // account and user columns come from userInfo.
                        OracleParameter[] oraParam = new OracleParameter[]{
                            new OracleParameter(":AdministrationID",OracleDbType.Int32,AdministrationID,ParameterDirection.Input),
                            new OracleParameter(":JobsID", OracleDbType.Int32,dr["JobsId"], ParameterDirection.Input),
                            new OracleParameter(":BaseAmount",OracleDbType.Decimal,dr["BaseAmount"],ParameterDirection.Input),
                            new OracleParameter(":IsEnd",OracleDbType.Int32,dr["IsEnd"], ParameterDirection.Input),
                            new OracleParameter(":AccountID",OracleDbType.Int32,userInfo.AccountID, ParameterDirection.Input),
                            new OracleParameter(":CreateUserID",OracleDbType.Int32,userInfo.UserID, ParameterDirection.Input),
                            new OracleParameter(":UpdateUserID",OracleDbType.Int32,userInfo.UserID, ParameterDirection.Input)
                        };

                        iRslt += trConn.ExecuteNonQuery(sbSql.ToString(), oraParam);
                    }
                    else if (dr.RowState == DataRowState.Modified)
                    {
                        if (dr["BaseAmount"] == DBNull.Value)
                        {
                            dr["BaseAmount"] = 0;
                        }

                        if (dr["IsEnd"] == DBNull.Value)
                        {
                            dr["IsEnd"] = 0;
                        }

                        sbSql.Clear();
                        // Rows are matched on AdministrationID plus the row's original JobsID, so an
                        // edit that changes JobsId moves the stored row to the new job.
                        sbSql.Append(@"Update TP_TAT_AdminDetail
                                       Set JobsID = :JobsID,
                                           BaseAmount = :BaseAmount,
                                           IsEnd = :IsEnd,
                                           UpdateUserID = :UpdateUserID
                                       Where AdministrationID = :AdministrationID and JobsID = :OriginalJobsID ");


                        // OriginalJobsID reads the value as loaded, not as edited. Example: a row
                        // loaded with JobsId 7 and changed to 9 runs Set JobsID = 9 Where JobsID =
                        // 7.
                        OracleParameter[] oraParam = new OracleParameter[]{
                            new OracleParameter(":BaseAmount",OracleDbType.Decimal,dr["BaseAmount"],ParameterDirection.Input),
                            new OracleParameter(":IsEnd",OracleDbType.Int32,dr["IsEnd"], ParameterDirection.Input),
                            new OracleParameter(":UpdateUserID",OracleDbType.Int32,userInfo.UserID, ParameterDirection.Input),
                            new OracleParameter(":AdministrationID",OracleDbType.Int32,AdministrationID,ParameterDirection.Input),
                            new OracleParameter(":JobsID", OracleDbType.Int32,dr["JobsId"], ParameterDirection.Input),
                            new OracleParameter(":OriginalJobsID", OracleDbType.Int32,dr["JobsId",DataRowVersion.Original], ParameterDirection.Input)
                        };

                        iRslt += trConn.ExecuteNonQuery(sbSql.ToString(), oraParam);
                    }
                    else if (dr.RowState == DataRowState.Deleted)
                    {
                        // A Deleted row's current values cannot be read, so JobsId is taken from
                        // DataRowVersion.Original. A row that was added and then deleted before
                        // saving is detached and removed from Rows, so no delete is issued for it.
                        sbSql.Clear();
                        sbSql.Append(@"Delete From TP_TAT_AdminDetail
                                       Where AdministrationID = :AdministrationID 
                                       and JobsID = :JobsID");

                        OracleParameter[] oraParam = new OracleParameter[]{
                            new OracleParameter(":AdministrationID",OracleDbType.Int32,AdministrationID,ParameterDirection.Input),
                            new OracleParameter(":JobsID", OracleDbType.Int32,dr["JobsId",DataRowVersion.Original], ParameterDirection.Input)
                        };

                        iRslt += trConn.ExecuteNonQuery(sbSql.ToString(), oraParam);
                    }
                }

                //提交事务
                trConn.Commit();
                // Disconnect comes after Commit. The success message is built only once the commit
                // has returned.
                trConn.Disconnect();

                resultEntity.Status = ServiceResultStatus.Success;
                resultEntity.Message = string.Format(Messages.MSG_CMN_I001, "行政考核明细", "保存");

                return resultEntity;
            }
            catch (Exception e)
            {
                // Rollback runs only when the connection is open. If Connect itself threw, there
                // is nothing to undo and only the exception is recorded.
                if (trConn.ConnState == ConnectionState.Open)
                {
                    trConn.Rollback();
                    trConn.Disconnect();
                }
                // The exception is stored in the result instead of being rethrown, so callers must
                // check Status to detect failure.
                resultEntity.Exception = e;
                resultEntity.Status = ServiceResultStatus.Exception;
                return resultEntity;
            }
        }

        /// <summary>
        /// 新建管理岗位工资策略
        /// </summary>
        public static ServiceResultEntity AddManagerSalary(ManagerSalaryEntity msEntity, DataSet dsDetail, SUserInfo userInfo)
        {
            // iRslt holds the header insert count, which alone decides commit or rollback. iCopy
            // sums the rows written while copying another policy.
            int iRslt = 0;
            int iCopy = 0;
            IDBTransaction trConn = ClsDbFactory.CreateDBTransaction(DataBaseType.Oracle, DataManager.ConnectionString);
            ServiceResultEntity resultEntity = new ServiceResultEntity();

            try
            {
                //开始事务
                trConn.Connect();

                StringBuilder sbSql = new StringBuilder();

                //添加管理岗位工资策略
                sbSql.Clear();
                // The id is drawn from the sequence before the insert so that the header and any
                // copied child rows can share the same value. Oracle sequence values are not
                // returned on rollback, so failed saves leave gaps in the ids.
                sbSql.Append("select SEQ_TAT_ManagerSalary_ID.nextval from dual");
                // The sequence value arrives as a string and is converted to int; a value outside
                // the Int32 range throws, and the catch block rolls back.
                int ManagerSalaryId = Convert.ToInt32(trConn.GetSqlResultToStr(sbSql.ToString(), null));

                sbSql.Clear();
                sbSql.Append(@"Insert into TP_TAT_ManagerSalary
                               (ManagerSalaryID,ManagerSalaryName,BeginAccountMonth,Remarks,
                                AuditStatus,AccountID,CreateUserID,UpdateUserID)
                               Values
                               (:ManagerSalaryID,:ManagerSalaryName,:BeginAccountMonth,:Remarks,
                                :AuditStatus,:AccountID,:CreateUserID,:UpdateUserID)");
                // AuditStatus is stored exactly as the entity supplies it. Approval and its
                // validation happen later in AuditManagerSalary.
                OracleParameter[] oraParam = new OracleParameter[]{
                    new OracleParameter(":ManagerSalaryID",OracleDbType.Int32,ManagerSalaryId,ParameterDirection.Input),
                    new OracleParameter(":ManagerSalaryName",OracleDbType.NVarchar2,msEntity.ManagerSalaryName,ParameterDirection.Input),
                    new OracleParameter(":BeginAccountMonth",OracleDbType.Date,msEntity.BeginAccountMonth,ParameterDirection.Input),
                    new OracleParameter(":Remarks",OracleDbType.NVarchar2,msEntity.Remarks,ParameterDirection.Input),
                    new OracleParameter(":AuditStatus",OracleDbType.Int32,msEntity.AuditStatus,ParameterDirection.Input),
                    new OracleParameter(":AccountID",OracleDbType.Int32,userInfo.AccountID,ParameterDirection.Input),
                    new OracleParameter(":CreateUserID",OracleDbType.Int32,userInfo.UserID,ParameterDirection.Input),
                    new OracleParameter(":UpdateUserID",OracleDbType.Int32,userInfo.UserID,ParameterDirection.Input)
                };
                iRslt = trConn.ExecuteNonQuery(sbSql.ToString(), oraParam);

                // CopyId 0 means the managers come from dsDetail. Any other value clones the
                // managers and members of policy CopyId, and dsDetail is not used.
                if (msEntity.CopyId == 0)
                {
                    //编辑管理岗位工资数据
                    ServiceResultEntity managers = EditManagers(ManagerSalaryId, dsDetail, userInfo, trConn);
                    // EditManagers receives trConn, so its writes share this transaction. A
                    // Warning from it rolls back the header insert as well and is returned
                    // unchanged; any other status goes on to the commit check.
                    if (managers.Status == ServiceResultStatus.Warning)
                    {
                        trConn.Rollback();
                        trConn.Disconnect();
                        return managers;
                    }
                }
                else
                {                    
                    //根据要复制的策略Id获取已有管理岗位工资数据
                    sbSql.Clear();
                    // The source policy's manager rows are read inside the same transaction,
                    // before any copy rows are inserted.
                    sbSql.Append(@"Select * from TP_TAT_Managers Where ManagerSalaryID=:MID");
                    OracleParameter[] copyParam = new OracleParameter[]{
                        new OracleParameter(":MID",OracleDbType.Int32,msEntity.CopyId,ParameterDirection.Input)
                    };
                    DataTable dtManager = trConn.GetSqlResultToDt(sbSql.ToString(), copyParam);

                    // Each source manager row gets a fresh ManagersID from its own sequence.
                    // Example: a source policy with 2 manager rows, each with 3 members, draws 2
                    // ids, inserts 2 manager rows and 6 member rows, leaving iCopy at 8.
                    foreach (DataRow drManager in dtManager.Rows)
                    {
                        //插入管理岗位工资主表数据
                        sbSql.Clear();
                        sbSql.Append("select SEQ_TAT_Managers_ManagersID.nextval from dual");
                        int ManagersId = Convert.ToInt32(trConn.GetSqlResultToStr(sbSql.ToString(), null));

                        sbSql.Clear();
                        // Manager, SalaryType and SalaryPercent are copied from the source row.
                        // The new policy id, the account and the user columns come from the
                        // current call.
                        sbSql.Append(@"Insert into TP_TAT_Managers
                                       (ManagersID,ManagerSalaryID,Manager,SalaryType,SalaryPercent,
                                       AccountID,CreateUserID,UpdateUserID)
                                       Values
                                       (:ManagersID,:ManagerSalaryID,:Manager,:SalaryType,:SalaryPercent,
                                       :AccountID,:CreateUserID,:UpdateUserID)");

                        OracleParameter[] oraManagersParam = new OracleParameter[]{
                            new OracleParameter(":ManagersID",OracleDbType.Int32,ManagersId,ParameterDirection.Input),
                            new OracleParameter(":ManagerSalaryID",OracleDbType.Int32,ManagerSalaryId,ParameterDirection.Input),
                            new OracleParameter(":Manager",OracleDbType.Int32,drManager["Manager"],ParameterDirection.Input),
                            new OracleParameter(":SalaryType",OracleDbType.Int32,drManager["SalaryType"],ParameterDirection.Input),
                            new OracleParameter(":SalaryPercent",OracleDbType.Decimal,drManager["SalaryPercent"],ParameterDirection.Input),
                            new OracleParameter(":AccountID",OracleDbType.Int32,userInfo.AccountID,ParameterDirection.Input),
                            new OracleParameter(":CreateUserID",OracleDbType.Int32,userInfo.UserID,ParameterDirection.Input),
                            new OracleParameter(":UpdateUserID",OracleDbType.Int32,userInfo.UserID,ParameterDirection.Input)
                        };
                        iCopy += trConn.ExecuteNonQuery(sbSql.ToString(), oraManagersParam);

                        //插入岗位工资成员表数据
                        sbSql.Clear();
                        // INSERT…SELECT copies every member of the source manager row under the
                        // new ManagersID and ManagerSalaryID. Member and AccountID are taken from
                        // the source member rows, not from userInfo.
                        sbSql.Append(@"Insert into TP_TAT_Members
                                       (ManagersID,ManagerSalaryID,Member,AccountID,CreateUserID,UpdateUserID)
                                       Select :ManagersID,:ManagerSalaryID,Member,AccountID,:CreateUserID,:UpdateUserID
                                       From TP_TAT_Members Where ManagersID=:ForManagersID");

                        // ForManagersID is the source row's own ManagersID. It selects the members
                        // to copy, while ManagersID is the new id written onto the copies.
                        OracleParameter[] oraMemberParam = new OracleParameter[]{
                            new OracleParameter(":ManagersID",OracleDbType.Int32,ManagersId,ParameterDirection.Input),
                            new OracleParameter(":ManagerSalaryID",OracleDbType.Int32,ManagerSalaryId,ParameterDirection.Input),
                            new OracleParameter(":CreateUserID",OracleDbType.Int32,userInfo.UserID,ParameterDirection.Input),
                            new OracleParameter(":UpdateUserID",OracleDbType.Int32,userInfo.UserID,ParameterDirection.Input),
                            new OracleParameter(":ForManagersID",OracleDbType.Int32,drManager["ManagersID"],ParameterDirection.Input)
                        };
                        iCopy += trConn.ExecuteNonQuery(sbSql.ToString(), oraMemberParam);
                    }
                }

                // Only the header insert count decides between commit and rollback. The counts in
                // iCopy for copied managers and members never affect the outcome.
                if (iRslt == 0)
                {
                    // A header insert that affected no rows rolls back every copied or edited
                    // detail and reports NoData.
                    trConn.Rollback();
                    trConn.Disconnect();
                    resultEntity.Status = ServiceResultStatus.NoData;
                    resultEntity.Message = string.Format(Messages.MSG_CMN_W001, "管理岗位工资策略", "新建");
                }
                else
                {
                    trConn.Commit();
                    trConn.Disconnect();
                    resultEntity.Status = ServiceResultStatus.Success;
                    resultEntity.Message = string.Format(Messages.MSG_CMN_I001, "管理岗位工资策略", "新建");
                }

                return resultEntity;
            }
            catch (Exception e)
            {
                if (trConn.ConnState == ConnectionState.Open)
                {
                    trConn.Rollback();
                    trConn.Disconnect();
                }
                resultEntity.Exception = e;
                resultEntity.Status = ServiceResultStatus.Exception;
                return resultEntity;
            }
        }
            
        /// <summary>
        /// 修改管理岗位工资策略
        /// </summary>
        public static ServiceResultEntity EditManagerSalary(ManagerSalaryEntity msEntity, DataSet dsDetail, SUserInfo userInfo)
        {
            // iRslt is the header update count. A mismatch in the OPTimeStamp guard leaves it at
            // 0.
            int iRslt = 0;
            IDBTransaction trConn = ClsDbFactory.CreateDBTransaction(DataBaseType.Oracle, DataManager.ConnectionString);
            ServiceResultEntity resultEntity = new ServiceResultEntity();

            try
            {
                //开始事务
                trConn.Connect();

                StringBuilder sbSql = new StringBuilder();

                //修改管理岗位工资策略
                sbSql.Append(@"Update TP_TAT_ManagerSalary
                               Set ManagerSalaryName=:ManagerSalaryName,
                                   BeginAccountMonth=:BeginAccountMonth,
                                   Remarks=:Remarks,
                                   UpdateUserID=:UpdateUserID
                               Where ManagerSalaryID=:ManagerSalaryID and OPTimeStamp=:OPTimeStamp");
                OracleParameter[] oraParam = new OracleParameter[]{
                    new OracleParameter(":ManagerSalaryName",OracleDbType.NVarchar2,msEntity.ManagerSalaryName,ParameterDirection.Input),
                    new OracleParameter(":BeginAccountMonth",OracleDbType.Date,msEntity.BeginAccountMonth,ParameterDirection.Input),
                    new OracleParameter(":Remarks",OracleDbType.NVarchar2,msEntity.Remarks,ParameterDirection.Input),
                    new OracleParameter(":UpdateUserID",OracleDbType.Int32,userInfo.UserID,ParameterDirection.Input),
                    new OracleParameter(":ManagerSalaryID",OracleDbType.Int32,msEntity.ManagerSalaryID,ParameterDirection.Input),
                    new OracleParameter(":OPTimeStamp",OracleDbType.TimeStamp,msEntity.OPTimeStamp,ParameterDirection.Input)
                };
                iRslt = trConn.ExecuteNonQuery(sbSql.ToString(), oraParam);

                //编辑管理岗位工资数据
                ServiceResultEntity managers = EditManagers(msEntity.ManagerSalaryID, dsDetail, userInfo, trConn);
                // EditManagers runs even when the header update matched no rows; its writes are
                // then undone by the rollback below. Because Warning is checked first, it is
                // returned in preference to ConcurrencyError.
                if (managers.Status == ServiceResultStatus.Warning)
                {
                    trConn.Rollback();
                    trConn.Disconnect();
                    return managers;
                }
                
                if (iRslt == 0)
                {
                    trConn.Rollback();
                    trConn.Disconnect();
                    // A zero count here means the timestamp did not match or the id does not
                    // exist. Both are reported as ConcurrencyError.
                    resultEntity.Status = ServiceResultStatus.ConcurrencyError;//-102
                    resultEntity.Message = string.Format(Messages.MSG_CMN_W001, "管理岗位工资策略", "修改");
                }
                else
                {
                    trConn.Commit();
                    trConn.Disconnect();
                    resultEntity.Status = ServiceResultStatus.Success;
                    resultEntity.Message = string.Format(Messages.MSG_CMN_I001, "管理岗位工资策略", "修改");
                }

                return resultEntity;
            }
            catch (Exception e)
            {
                if (trConn.ConnState == ConnectionState.Open)
                {
                    trConn.Rollback();
                    trConn.Disconnect();
                }
                resultEntity.Exception = e;
                resultEntity.Status = ServiceResultStatus.Exception;
                return resultEntity;
            }
        }

        /// <summary>
        /// 审批管理岗位工资策略
        /// </summary>
        public static ServiceResultEntity AuditManagerSalary(ManagerSalaryEntity msEntity, SUserInfo userInfo)
        {
            // iRslt first holds a validation code and is then reused for the update count.
            int iRslt = 0;
            IDBTransaction trConn = ClsDbFactory.CreateDBTransaction(DataBaseType.Oracle, DataManager.ConnectionString);
            ServiceResultEntity resultEntity = new ServiceResultEntity();

            try
            {
                trConn.Connect();

                //确认审批状态
                if (msEntity.AuditStatus == Convert.ToInt32(AuditStatus.Approved))
                {
                    // Validation runs only when the requested status is Approved; any other status
                    // skips it. It runs before the timestamp-guarded update, so a stale approval
                    // request can get a Warning rather than ConcurrencyError.
                    iRslt = ValidationManagerSalary(trConn, msEntity, userInfo);
                    if (iRslt != 0)
                    {
                        trConn.Rollback();
                        trConn.Disconnect();
                        resultEntity.Status = ServiceResultStatus.Warning;
                        resultEntity.OtherStatus = iRslt;
                        // -999 and -998 get their own messages; the code itself is also returned
                        // in OtherStatus for the caller.
                        if (iRslt == -999)
                        {
                            resultEntity.Message = "策略开始月不能小于系统结算月!";
                        }
                        else if (iRslt == -998)
                        {
                            resultEntity.Message = "已存在相同开始日期的该类型策略!";
                        }
                        return resultEntity;
                    }
                }

                //获得结算月
                DateTime dtNow = CommonModuleLogic.CommonModuleLogic.GetAccountDate(trConn, userInfo);

                // dtNow, from GetAccountDate on the same transaction rather than the clock, is
                // what the update below stores as AuditlDate.
                StringBuilder sbSql = new StringBuilder();

                //审批管理岗位工资策略
                sbSql.Append(@"Update TP_TAT_ManagerSalary
                               Set AuditStatus=:AuditStatus,
                                   Auditor=:Auditor,
                                   AuditlDate=:AuditlDate
                             Where ManagerSalaryID=:ManagerSalaryID
                               And OPTimeStamp=:OPTimeStamp");
                // The update is guarded by OPTimeStamp, so approving a policy that was edited
                // after it was loaded updates nothing and returns ConcurrencyError.
                OracleParameter[] oraParam = new OracleParameter[]{
                    new OracleParameter(":AuditStatus",OracleDbType.Int32,msEntity.AuditStatus,ParameterDirection.Input),
                    new OracleParameter(":Auditor",OracleDbType.Int32,userInfo.UserID,ParameterDirection.Input),
                    new OracleParameter(":AuditlDate",OracleDbType.Date,dtNow,ParameterDirection.Input),
                    new OracleParameter(":ManagerSalaryID",OracleDbType.Int32,msEntity.ManagerSalaryID,ParameterDirection.Input),
                    new OracleParameter(":OPTimeStamp",OracleDbType.TimeStamp,msEntity.OPTimeStamp,ParameterDirection.Input)
                };
                iRslt = trConn.ExecuteNonQuery(sbSql.ToString(), oraParam);

                if (iRslt == 0)
                {
                    trConn.Rollback();
                    trConn.Disconnect();
                    resultEntity.Status = ServiceResultStatus.ConcurrencyError;//-102
                    resultEntity.Message = string.Format(Messages.MSG_CMN_W001, "管理岗位工资策略", "审批");
                }
                else
                {
                    trConn.Commit();
                    trConn.Disconnect();
                    resultEntity.Status = ServiceResultStatus.Success;
                    resultEntity.Message = string.Format(Messages.MSG_CMN_I001, "管理岗位工资策略", "审批");
                }

                return resultEntity;
            }
            catch (Exception e)
            {
                if (trConn.ConnState == ConnectionState.Open)
                {
                    trConn.Rollback();
                    trConn.Disconnect();
                }
                resultEntity.Exception = e;
                resultEntity.Status = ServiceResultStatus.Exception;
                return resultEntity;
            }
        }

        /// <summary>
        /// 停用管理岗位工资策略
        /// </summary>
        public static ServiceResultEntity StopManagerSalary(ManagerSalaryEntity msEntity, SUserInfo userInfo)
        {
            // Stopping a policy marks the header and removes its details, all in one transaction.
            int iRslt = 0;
            IDBTransaction trConn = ClsDbFactory.CreateDBTransaction(DataBaseType.Oracle, DataManager.ConnectionString);
            ServiceResultEntity resultEntity = new ServiceResultEntity();

            try
            {
                trConn.Connect();

                //获得结算月
                DateTime dtNow = CommonModuleLogic.CommonModuleLogic.GetAccountDate(trConn, userInfo);

                StringBuilder sbSql = new StringBuilder();

                //停用管理岗位工资策略
                sbSql.Append(@"Update TP_TAT_ManagerSalary
                               Set ValueFlag = 0
                             Where ManagerSalaryID=:ManagerSalaryID
                               And OPTimeStamp=:OPTimeStamp");
                // The header row is kept with ValueFlag set to 0 and its AuditStatus unchanged.
                // ValidationManagerSalary counts only ValueFlag = 1 rows, so a stopped policy no
                // longer blocks approving another policy with the same start month.
                OracleParameter[] oraParam = new OracleParameter[]{
                    new OracleParameter(":ManagerSalaryID",OracleDbType.Int32,msEntity.ManagerSalaryID,ParameterDirection.Input),
                    new OracleParameter(":OPTimeStamp",OracleDbType.TimeStamp,msEntity.OPTimeStamp,ParameterDirection.Input)
                };
                iRslt = trConn.ExecuteNonQuery(sbSql.ToString(), oraParam);

                // Returning before the deletes means a stale or unknown policy id loses none of
                // its manager or member rows.
                if (iRslt == 0)
                {
                    trConn.Rollback();
                    trConn.Disconnect();
                    resultEntity.Status = ServiceResultStatus.ConcurrencyError;//-102
                    resultEntity.Message = string.Format(Messages.MSG_CMN_W001, "管理岗位工资策略", "停用");
                    return resultEntity;
                }

                //删除成员信息
                sbSql.Clear();
                // Members are deleted before the manager rows they belong to. Both deletes match
                // on ManagerSalaryID, so every detail of the policy goes, and deleting zero rows
                // still ends in Success.
                sbSql.Append(@"Delete from TP_TAT_Members
                               Where ManagerSalaryID = :ManagerSalaryID");
                OracleParameter[] oraMemberParam = new OracleParameter[]{
                    new OracleParameter(":ManagerSalaryID",OracleDbType.Int32,msEntity.ManagerSalaryID,ParameterDirection.Input)
                };
                iRslt += trConn.ExecuteNonQuery(sbSql.ToString(), oraMemberParam);

                //删除管理岗位工资信息
                sbSql.Clear();
                sbSql.Append(@"Delete from TP_TAT_Managers
                               Where ManagerSalaryID = :ManagerSalaryID");
                OracleParameter[] oraManagerParam = new OracleParameter[]{
                    new OracleParameter(":ManagerSalaryID",OracleDbType.Int32,msEntity.ManagerSalaryID,ParameterDirection.Input)
                };
                iRslt += trConn.ExecuteNonQuery(sbSql.ToString(), oraManagerParam);

                // The commit covers the flag change and both deletes together.
                trConn.Commit();
                trConn.Disconnect();
                resultEntity.Status = ServiceResultStatus.Success;
                resultEntity.Message = string.Format(Messages.MSG_CMN_I001, "管理岗位工资策略", "停用");

                return resultEntity;
            }
            catch (Exception e)
            {
                if (trConn.ConnState == ConnectionState.Open)
                {
                    trConn.Rollback();
                    trConn.Disconnect();
                }
                resultEntity.Exception = e;
                resultEntity.Status = ServiceResultStatus.Exception;
                return resultEntity;
            }
        }

        /// <summary>
        /// 管理岗位工资策略审批数据验证
        /// 开始月月份必须大于系统结算月，否则提示“策略开始月不能小于系统结算月！”
        /// 验证是否已存在相同开始月的已审批策略，如有则提示“已存在相同开始日期的该类型策略！”
        /// </summary>
        /// <returns>
        /// 0   : 正常
        /// -998: 已存在的岗位工资策略
        /// -999: 开始月小于当前月
        /// </returns>
        public static int ValidationManagerSalary(IDBTransaction trConn, ManagerSalaryEntity msEntity, SUserInfo userInfo)
        {
            // Runs on the caller's open transaction and neither commits nor rolls back; the caller
            // decides from the returned code. The checks run in order, so -999 is returned before
            // the duplicate check is reached.
            try
            {
                StringBuilder sbSql = new StringBuilder();

                // Any type 5 row whose DateValue is on or after BeginAccountMonth fails the check.
                // Because the test is >=, a start month equal to that DateValue also returns -999,
                // so the start month must be strictly later.
                sbSql.Append(@"Select * from TP_MST_SystemDate
                           Where SystemDateType = 5
                           and  DateValue >= :BeginAccountMonth");

                OracleParameter[] spmCheckParam = new OracleParameter[]{
                   new OracleParameter(":BeginAccountMonth",OracleDbType.Date,msEntity.BeginAccountMonth,ParameterDirection.Input)
                };
                DataTable CheckList = trConn.GetSqlResultToDt(sbSql.ToString(), spmCheckParam);
                if (CheckList.Rows.Count != 0)
                {//开始月小于结算月 -999
                    return -999;
                }

                //验证是否已存在相同开始月的已审批策略
                sbSql.Clear();
                // A duplicate is an approved policy (AuditStatus 1, ValueFlag 1) in the same
                // account with exactly the same BeginAccountMonth. Stopped or unapproved policies
                // with that month do not count.
                sbSql.Append(@"Select * from TP_TAT_ManagerSalary
                           Where BeginAccountMonth = :BeginAccountMonth
                           and AccountID=:AccountID
                           and AuditStatus = 1
                           and ValueFlag = 1");
                OracleParameter[] msParam = new OracleParameter[]{
                    new OracleParameter(":BeginAccountMonth",OracleDbType.Date,msEntity.BeginAccountMonth,ParameterDirection.Input),
                    new OracleParameter(":AccountID",OracleDbType.Int32,userInfo.AccountID,ParameterDirection.Input)
                };
                DataTable dtExis = trConn.GetSqlResultToDt(sbSql.ToString(), msParam);
                if (dtExis.Rows.Count != 0)
                {//相同日期已存在策略 -998
                    return -998;
                }

                return 0;
            }
            catch (Exception e)
            {
                // Exceptions are rethrown to the caller, whose catch block rolls back the
                // transaction and stores the exception in its result.
                throw e;
            }
        }
    }
}
