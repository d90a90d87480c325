/*
 * Saves TAT group settings to an Oracle database: manager rows under a salary policy, member rows
 * under a manager, and attendance-check detail rows. Each public method either opens its own
 * IDBTransaction or, in EditManagers, may use one passed in by the caller. Where needed, it first
 * runs a validation query on that transaction, then runs one SQL statement per changed DataRow
 * according to its RowState and adds up the affected-row counts. That sum decides whether to
 * commit or roll back. EditManagers pairs with ValidationManagers and EditMembers with
 * ValidationMembers, and any name those return stops the save with a Warning before anything is
 * written.
 */
using System;
using System.Data;
using System.Linq;
using System.Text;

using Brisalin.LANLEVO.PRD.Basics.BaseResources;
using Brisalin.LANLEVO.PRD.Basics.DataAccess;
using Brisalin.LANLEVO.PRD.Service.DataModels;
using Brisalin.LANLEVO.PRD.WCF.DataModels;
using Oracle.DataAccess.Client;
using Constant = Brisalin.LANLEVO.PRD.Basics.BaseResources.Constant;

namespace Brisalin.LANLEVO.PRD.Service.TATModuleLogic
{
    public partial class TATModuleLogicDAL
    {
        #region 2012-10-27 TAT   管理岗位组内人员设置

        /// <summary>
        /// 保存管理者信息
        /// </summary>
        /// <param name="ManagerSalaryID">工资策略ID</param>
        /// <param name="dsDetail">管理者</param>
        /// <param name="userInfo"></param>
        /// <param name="oracleTrConn"></param>
        /// <returns></returns>
        public static ServiceResultEntity EditManagers(int ManagerSalaryID,DataSet dsDetail, SUserInfo userInfo, IDBTransaction oracleTrConn)
        {
            // rtn adds up the affected-row counts of every ExecuteNonQuery below. blnIsInnerTr
            // records whether this method created the transaction and so must connect, commit,
            // roll back and disconnect it itself.
            int rtn = 0;
            bool blnIsInnerTr = false;
            
            // A null transaction means the method runs on its own. A non-null one is used as it is
            // and must already be connected, because Connect is only called for a transaction
            // created here.
            if (oracleTrConn == null)
            {
                oracleTrConn = ClsDbFactory.CreateDBTransaction(DataBaseType.Oracle, DataManager.ConnectionString);
                blnIsInnerTr=true;
            }

            // result is filled only on the inner-transaction paths and the validation warning.
            // Exceptions are rethrown rather than stored in it.
            ServiceResultEntity result = new ServiceResultEntity();
            // One StringBuilder is reused for every statement, so each branch clears it before
            // appending new SQL.
            StringBuilder strSql = new StringBuilder();

            try
            {
                if (blnIsInnerTr)
                {
                    // The connection must be open before the validation query on the next step,
                    // which runs on this same transaction.
                    oracleTrConn.Connect();
                }
                // The check runs before any write, so a Warning leaves the database as it was. The
                // result is a comma-joined list of staff names, or an empty string when no added
                // manager is already a member under this ManagerSalaryID.
                string strMemberName = ValidationManagers(oracleTrConn, ManagerSalaryID, dsDetail);
                if (strMemberName != string.Empty)
                { 
                    // A caller's transaction is left for the caller to end.
                    if (blnIsInnerTr)
                    {
                        // Only the transaction created here is rolled back and closed on a
                        // validation failure.
                        oracleTrConn.Rollback();
                        oracleTrConn.Disconnect();
                    }
                    result.Status = Constant.ServiceResultStatus.Warning;
                    result.Message = strMemberName + "已经是其他组内成员，不可设置为管理者.";
                    return result;
                }
               
                // Only the first table of the DataSet is read. Each row's RowState, set by the
                // client's edits, picks insert, update or delete, and Unchanged rows fall through
                // all three branches untouched.
                DataTable dtable = dsDetail.Tables[0];

                foreach (DataRow dr in dtable.Rows)
                {
                    if (dr.RowState == DataRowState.Added)
                    {
                        // Added rows with no StaffID are skipped, the same rows ValidationManagers
                        // skips, so a blank row writes nothing and adds nothing to rtn.
                        if (dr["StaffID"] == DBNull.Value)
                        {
                            continue;
                        }
                        strSql.Clear();
                        strSql.Append("select SEQ_TAT_Managers_ManagersID.nextval from dual");
                        // Each added row takes a new key from the sequence before its insert. The
                        // scalar comes back as a string and is converted to int so it can be bound
                        // as ManagersID.
                        int ManagersID = Convert.ToInt32(oracleTrConn.GetSqlResultToStr(strSql.ToString(), null));
                  

                        strSql.Clear();
                        strSql.Append(@"Insert into TP_TAT_Managers
                                       (ManagersID,ManagerSalaryID,Manager,SalaryType,SalaryPercent,
                                       AccountID,CreateUserID,UpdateUserID)
                                       Values
                                       (:ManagersID,:ManagerSalaryID,:Manager,:SalaryType,:SalaryPercent,
                                       :AccountID,:CreateUserID,:UpdateUserID)");

                        // The parameters are listed in the same order as the placeholders in the
                        // SQL, and they should stay in step when either changes. Manager takes the
                        // row's StaffID, and CreateUserID and UpdateUserID both get the current
                        // user.
                        OracleParameter[] para = {new OracleParameter(":ManagersID",OracleDbType.Int32, ManagersID, ParameterDirection.Input),
                                                 new OracleParameter(":ManagerSalaryID",OracleDbType.Int32, ManagerSalaryID, ParameterDirection.Input),
                                                 new OracleParameter(":Manager", OracleDbType.Int32, dr["StaffID"], ParameterDirection.Input),
                                                  new OracleParameter(":SalaryType", OracleDbType.Int32, dr["SalaryType"], ParameterDirection.Input),
                                                  new OracleParameter(":SalaryPercent", OracleDbType.Decimal, dr["SalaryPercent"], ParameterDirection.Input),
                                                 new OracleParameter(":AccountID", OracleDbType.Int32, userInfo.AccountID, ParameterDirection.Input),
                                                 new OracleParameter(":CreateUserID", OracleDbType.Int32, userInfo.UserID, ParameterDirection.Input),
                                                 new OracleParameter(":UpdateUserID", OracleDbType.Int32, userInfo.UserID, ParameterDirection.Input)};
                        rtn = rtn + oracleTrConn.ExecuteNonQuery(strSql.ToString(), para);
                    }
                    else if (dr.RowState == DataRowState.Modified)
                    {
                        // Modified rows change only salary type, percent and updater, keyed by the
                        // row's ManagersID. The staff member stored in Manager is not changed on
                        // this path.
                        strSql.Clear();
                        strSql.Append(@"Update TP_TAT_Managers
                                       Set SalaryType=:SalaryType,
                                           SalaryPercent=:SalaryPercent,
                                           UpdateUserID=:UpdateUserID
                                           Where ManagersID=:ManagersID");


                        OracleParameter[] para = {                                        
                                                 new OracleParameter(":SalaryType", OracleDbType.Int32, dr["SalaryType"], ParameterDirection.Input),
                                                 new OracleParameter(":SalaryPercent", OracleDbType.Decimal, dr["SalaryPercent"], ParameterDirection.Input),
                                                 new OracleParameter(":UpdateUserID", OracleDbType.Int32, userInfo.UserID, ParameterDirection.Input),
                                                 new OracleParameter(":ManagersID", OracleDbType.Int32, dr["ManagersID"], ParameterDirection.Input)
                                                };
                        rtn = rtn + oracleTrConn.ExecuteNonQuery(strSql.ToString(), para);
                    }
                                     

                    else if (dr.RowState == DataRowState.Deleted)
                    {
                        // Member rows of the manager are removed before the manager row itself.
                        // ManagersID is read from DataRowVersion.Original because a Deleted row
                        // has no current version to read.
                        strSql.Clear();
                        strSql.Append(@"Delete from TP_TAT_Members
                                       Where ManagersID=:ManagersID");

                        OracleParameter[] para = {  
                                                 new OracleParameter(":ManagersID", OracleDbType.Int32, dr["ManagersID",DataRowVersion.Original], ParameterDirection.Input)
                                                 };
                        rtn = rtn + oracleTrConn.ExecuteNonQuery(strSql.ToString(), para);

                        strSql.Clear();
                        strSql.Append(@"Delete from TP_TAT_Managers
                                       Where ManagersID=:ManagersID");

                        // The same parameter array is reused, since both deletes bind only
                        // :ManagersID.
                        rtn = rtn + oracleTrConn.ExecuteNonQuery(strSql.ToString(), para);
                        
                    }
                }
                // With a caller's transaction the method stops here without committing, and rtn is
                // not checked. Ending the transaction is up to the caller.
                if (blnIsInnerTr==false)
                {
                    return result;
                }

                // rtn adds up the affected-row counts of every statement. For example, two added
                // managers plus one deleted manager with three members gives 2 + 3 + 1 = 6. Zero
                // means nothing was written, so the inner transaction is rolled back and NoData
                // is reported instead of success.
                if (blnIsInnerTr && rtn == 0)
                {
                    oracleTrConn.Rollback();
                    oracleTrConn.Disconnect();
                    result.Status = Constant.ServiceResultStatus.NoData;
                    result.Message = string.Format(Messages.MSG_CMN_W001, "管理岗位工资策略", "新建");                   
                }
                else
                {
                    // Any non-zero count commits, even if only some rows affected the database.
                    oracleTrConn.Commit();
                    oracleTrConn.Disconnect();
                    result.Status = Constant.ServiceResultStatus.Success;
                    result.Message = string.Format(Messages.MSG_CMN_I001, "管理岗位工资策略", "新建");
                }
                return result;
            }
            catch (Exception ex)
            {
                // Only an inner transaction that is still open is rolled back. A caller's
                // transaction is left for the caller, and the exception propagates in both cases.
                if (blnIsInnerTr && oracleTrConn.ConnState == ConnectionState.Open)
                {
                    oracleTrConn.Rollback();
                    oracleTrConn.Disconnect();
                }
                throw ex;
            }
        }

        /// <summary>
        /// 校验组长未加入其他组
        /// </summary>
        /// <param name="trConn"></param>
        /// <param name="ManagerSalaryID"></param>
        /// <param name="dsManagers"></param>
        /// <returns></returns>
        private static string ValidationManagers(IDBTransaction trConn, int ManagerSalaryID, DataSet dsManagers)
        {
            try
            {
                string str = string.Empty;
                StringBuilder strSql = new StringBuilder();
                // The IDs of added rows are gathered into a comma list. For example, StaffIDs 12
                // and 57 give "12,57,", and the Substring below trims this to "12,57".
                DataTable dtable = dsManagers.Tables[0];

                foreach (DataRow dr in dtable.Rows)
                {
                    if (dr.RowState == DataRowState.Added)
                    {
                        if (dr["StaffID"] == DBNull.Value)
                        {
                            continue;
                        }
                        // Each StaffID goes through Convert.ToInt32 before its text is appended,
                        // so the list holds integer text only.
                        strSql.Append(Convert.ToInt32(dr["StaffID"])+",");
                    }
                }
                // With no added rows that have a StaffID there is nothing to check, and the empty
                // string lets EditManagers go on.
                if (strSql.Length != 0)
                {
                    str = strSql.ToString().Substring(0, strSql.Length - 1);
                    // Finds staff who already sit in TP_TAT_Members under the same ManagerSalaryID
                    // and whose id is in the new-manager list. The IN list is written into the SQL
                    // text, and only ManagerSalaryID is bound.
                    string strSql2=@"Select StaffName from TP_TAT_Members 
                                      Inner join TP_HR_STAFF
                                      on TP_TAT_Members.Member = TP_HR_STAFF.StaffID
                                      Where ManagerSalaryID=:ManagerSalaryID
                                      And Member in ("+str+")";
                    OracleParameter[] param = { new OracleParameter(":ManagerSalaryID", OracleDbType.Int32, ManagerSalaryID, ParameterDirection.Input)
                                              };
                    DataTable table = trConn.GetSqlResultToDt(strSql2, param);
                    StringBuilder strMname = new StringBuilder();
                    // Names are joined with commas. For example, two matches give "A,B," and the
                    // trailing comma is cut to "A,B". The caller treats any non-empty result as a
                    // conflict.
                    foreach (DataRow drow in table.Rows)
                    {
                        strMname.Append(drow["StaffName"].ToString()+",");
                    }
                    if (strMname.Length>0)
                    {
                        return strMname.ToString().Substring(0,strMname.Length - 1);
                    }
                    // The query ran but found no match, so there is no conflict.
                    return string.Empty;
                }

                return string.Empty;
               
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// 校验组员不是管理者
        /// </summary>
        /// <param name="trConn"></param>
        /// <param name="ManagerSalaryID"></param>
        /// <param name="dsMember"></param>
        /// <returns></returns>
        private static string ValidationMembers(IDBTransaction trConn, int ManagerSalaryID, DataSet dsMember)
        {
            try
            {
                string str = string.Empty;
                StringBuilder strSql = new StringBuilder();
                // Same steps as ValidationManagers with the tables swapped: it looks for added
                // member StaffIDs that are already managers in TP_TAT_Managers under the same
                // ManagerSalaryID.
                DataTable dtable = dsMember.Tables[0];

                foreach (DataRow dr in dtable.Rows)
                {
                    if (dr.RowState == DataRowState.Added)
                    {
                        if (dr["StaffID"] == DBNull.Value)
                        {
                            continue;
                        }
                        strSql.Append(Convert.ToInt32(dr["StaffID"]) + ",");
                    }
                }
                if (strSql.Length != 0)
                {
                    str = strSql.ToString().Substring(0, strSql.Length - 1);
                    // Only ManagerSalaryID is bound. The IN list is the integer text built just
                    // above.
                    string strSql2 = @"Select StaffName from TP_TAT_Managers 
                                      Inner join TP_HR_STAFF
                                      on TP_TAT_Managers.Manager = TP_HR_STAFF.StaffID
                                      Where ManagerSalaryID=:ManagerSalaryID
                                      And Manager in (" + str + ")";
                    OracleParameter[] param = { new OracleParameter(":ManagerSalaryID", OracleDbType.Int32, ManagerSalaryID, ParameterDirection.Input)
                                              };
                    DataTable table = trConn.GetSqlResultToDt(strSql2, param);
                    StringBuilder strMname = new StringBuilder();
                    foreach (DataRow drow in table.Rows)
                    {
                        strMname.Append(drow["StaffName"].ToString() + ",");
                    }
                    // An empty result table gives an empty string, and EditMembers then proceeds
                    // to write.
                    if (strMname.Length > 0)
                    {
                        return strMname.ToString().Substring(0, strMname.Length - 1);
                    }
                    return string.Empty;
                }

                return string.Empty;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        #endregion

       

        #region 2012-10-29 TAT   小组设置

        /// <summary>
        /// 保存组内成员信息
        /// </summary>
        /// <param name="ManagerSalaryID">工资策略ID</param>
        /// <param name="dsDetail">组成员</param>
        /// <param name="userInfo"></param>
        /// <returns></returns>
        public static ServiceResultEntity EditMembers(int ManagerSalaryID, int ManagersID, DataSet dsDetail, SUserInfo userInfo)
        {
            // EditMembers always creates and owns its transaction. Unlike EditManagers it cannot
            // join a caller's transaction.
            int rtn = 0;
            IDBTransaction oracleTrConn = ClsDbFactory.CreateDBTransaction(DataBaseType.Oracle, DataManager.ConnectionString);
          
            ServiceResultEntity result = new ServiceResultEntity();
            StringBuilder strSql = new StringBuilder();

            try
            {

                // The connection is opened before validation because ValidationMembers queries
                // through this transaction.
                oracleTrConn.Connect();
                //校验组员不是管理者
                string strMemberName = ValidationMembers(oracleTrConn, ManagerSalaryID, dsDetail);
                // A non-empty name list means at least one added member is already a manager under
                // this policy. The whole save is refused before any insert.
                if (strMemberName != string.Empty)
                { 
                    oracleTrConn.Rollback();
                    oracleTrConn.Disconnect();
                    result.Status = Constant.ServiceResultStatus.Warning;
                    result.Message = strMemberName + "已经是管理者，不可加入其他组内.";
                    return result;
                }

                DataTable dtable = dsDetail.Tables[0];

                foreach (DataRow dr in dtable.Rows)
                {
                    // Added rows are inserted under the ManagersID argument, not a value from the
                    // row. Rows without StaffID are skipped.
                    if (dr.RowState == DataRowState.Added)
                    {
                        if (dr["StaffID"] == DBNull.Value)
                        {
                            continue;
                        }
                        strSql.Clear();
                        strSql.Append(@"Insert into TP_TAT_Members
                                       (ManagersID,ManagerSalaryID,Member,AccountID,CreateUserID,UpdateUserID)
                                       Values
                                       (:ManagersID,:ManagerSalaryID,:Member,:AccountID,:CreateUserID,:UpdateUserID)");

                        // Parameter order matches the placeholder order in the insert above.
                        OracleParameter[] para = {new OracleParameter(":ManagersID",OracleDbType.Int32, ManagersID, ParameterDirection.Input),
                                                 new OracleParameter(":ManagerSalaryID",OracleDbType.Int32, ManagerSalaryID, ParameterDirection.Input),
                                                 new OracleParameter(":Member", OracleDbType.Int32, dr["StaffID"], ParameterDirection.Input),
                                                 new OracleParameter(":AccountID", OracleDbType.Int32, userInfo.AccountID, ParameterDirection.Input),
                                                 new OracleParameter(":CreateUserID", OracleDbType.Int32, userInfo.UserID, ParameterDirection.Input),
                                                 new OracleParameter(":UpdateUserID", OracleDbType.Int32, userInfo.UserID, ParameterDirection.Input)};
                        rtn = rtn + oracleTrConn.ExecuteNonQuery(strSql.ToString(), para);
                    }
                    else if (dr.RowState == DataRowState.Deleted)
                    {
                        // A Deleted row removes the one membership that matches the given
                        // ManagersID and the row's original staff id. The column is looked up as
                        // "StaffId", and a DataTable name lookup falls back to a case-insensitive
                        // match.
                        strSql.Clear();
                        strSql.Append(@"Delete from TP_TAT_Members
                                       Where ManagersID=:ManagersID and Member=:Member");

                        OracleParameter[] para = { new OracleParameter(":ManagersID", OracleDbType.Int32, ManagersID, ParameterDirection.Input),
                                                 new OracleParameter(":Member", OracleDbType.Int32, dr["StaffId",DataRowVersion.Original], ParameterDirection.Input)
                                                 };
                        rtn = rtn + oracleTrConn.ExecuteNonQuery(strSql.ToString(), para);
                    }
                }

                // Zero affected rows, for example when every row had an empty StaffID, is reported
                // as NoData, and the empty transaction is rolled back.
                if (rtn == 0)
                {
                    oracleTrConn.Rollback();
                    oracleTrConn.Disconnect();
                    result.Status = Constant.ServiceResultStatus.NoData;
                    result.Message = string.Format(Messages.MSG_CMN_W001, "管理组内成员", "编辑");

                }
                else
                {
                    oracleTrConn.Commit();
                    oracleTrConn.Disconnect();
                    result.Status = Constant.ServiceResultStatus.Success;
                    result.Message = string.Format(Messages.MSG_CMN_I001, "管理组内成员", "编辑");
                }
                return result;
            }
            catch (Exception ex)
            {
                // Failures are not rethrown. The transaction is rolled back if still open and the
                // exception is returned with Exception status, so callers must check Status.
                if (oracleTrConn.ConnState == ConnectionState.Open)
                {
                    oracleTrConn.Rollback();
                    oracleTrConn.Disconnect();
                }
                result.Exception = ex;
                result.Status = Constant.ServiceResultStatus.Exception;

                return result;
            }
        }
        #endregion


        #region 出勤考核明细设置

        /// <summary>
        /// 添加出勤考核明细
        /// </summary>
        /// <param name="attendanceDetailEntity"></param>
        /// <param name="dsDetail"></param>
        /// <param name="userInfo"></param>
        /// <returns></returns>
        public static ServiceResultEntity AddAttendanceDetail(AttendanceDetailEntity attendanceDetailEntity, DataSet dsDetail, SUserInfo userInfo)
        {
            int rtn = 0;
            // The method owns this transaction from start to finish and writes one header row.
            IDBTransaction oracleTrConn = ClsDbFactory.CreateDBTransaction(DataBaseType.Oracle, DataManager.ConnectionString);

            ServiceResultEntity result = new ServiceResultEntity();
            

            try
            {
                oracleTrConn.Connect();
                StringBuilder strSql = new StringBuilder();
                strSql.Clear();
                strSql.Append("select SEQ_TAT_ATTENDANCE_ID.nextval from dual");

                // The new AttendanceID is drawn from the sequence first, so it can be bound as the
                // key of the insert.
                int AttendanceID = Convert.ToInt32(oracleTrConn.GetSqlResultToStr(strSql.ToString(), null));

                strSql.Clear();
                strSql.Append(@"Insert into TP_TAT_AttendanceDetail
                               (AttendanceID,JobsID,RestmMode,Monday,Tuesday,
                                Wednesday,Thursday,Friday,Saturday,Sunday,RestDays,PunishMode,AccountID,CreateUserID,UpdateUserID)
                               Values
                               (:AttendanceID,:JobsID,:RestmMode,:Monday,:Tuesday,
                                :Wednesday,:Thursday,:Friday,:Saturday,:Sunday,:RestDays,:PunishMode,:AccountID,:CreateUserID,:UpdateUserID)");

                // Values come from the entity: the job, rest mode, the seven weekday values,
                // RestDays bound as Decimal, and PunishMode. The order matches the placeholders in
                // the insert.
                OracleParameter[] para = {new OracleParameter(":AttendanceID",OracleDbType.Int32, AttendanceID, ParameterDirection.Input),
                                                 new OracleParameter(":JobsID",OracleDbType.Int32, attendanceDetailEntity.JobsID, ParameterDirection.Input),
                                                 new OracleParameter(":RestmMode",OracleDbType.Int32, attendanceDetailEntity.RestmMode, ParameterDirection.Input),
                                                 new OracleParameter(":Monday", OracleDbType.Int32, attendanceDetailEntity.Monday, ParameterDirection.Input),
                                                  new OracleParameter(":Tuesday", OracleDbType.Int32, attendanceDetailEntity.Tuesday, ParameterDirection.Input),
                                                 new OracleParameter(":Wednesday", OracleDbType.Int32, attendanceDetailEntity.Wednesday, ParameterDirection.Input),
                                                 new OracleParameter(":Thursday", OracleDbType.Int32, attendanceDetailEntity.Thursday, ParameterDirection.Input),
                                                 new OracleParameter(":Friday", OracleDbType.Int32, attendanceDetailEntity.Friday, ParameterDirection.Input),
                                                 new OracleParameter(":Saturday", OracleDbType.Int32, attendanceDetailEntity.Saturday, ParameterDirection.Input),
                                                 new OracleParameter(":Sunday", OracleDbType.Int32, attendanceDetailEntity.Sunday, ParameterDirection.Input),
                                                 new OracleParameter(":RestDays", OracleDbType.Decimal, attendanceDetailEntity.RestDays, ParameterDirection.Input),
                                                 new OracleParameter(":PunishMode", OracleDbType.Int32, attendanceDetailEntity.PunishMode, ParameterDirection.Input),
                                                 new OracleParameter(":AccountID", OracleDbType.Int32, userInfo.AccountID, ParameterDirection.Input),
                                                 new OracleParameter(":CreateUserID", OracleDbType.Int32, userInfo.UserID, ParameterDirection.Input),
                                                 new OracleParameter(":UpdateUserID", OracleDbType.Int32, userInfo.UserID, ParameterDirection.Input)};
                rtn = rtn + oracleTrConn.ExecuteNonQuery(strSql.ToString(), para);

                // A single successful insert reports 1. Zero rolls back and reports NoData.
                if (rtn == 0)
                {
                    oracleTrConn.Rollback();
                    oracleTrConn.Disconnect();
                    result.Status = Constant.ServiceResultStatus.NoData;
                    result.Message = string.Format(Messages.MSG_CMN_W001, "出勤考核明细", "新建");

                }
                else
                {
                    oracleTrConn.Commit();
                    oracleTrConn.Disconnect();
                    result.Status = Constant.ServiceResultStatus.Success;
                    result.Message = string.Format(Messages.MSG_CMN_I001, "出勤考核明细", "新建");
                }
                return result;
            }
            catch (Exception ex)
            {
                // As in EditMembers, the exception is stored in the result rather than thrown.
                if (oracleTrConn.ConnState == ConnectionState.Open)
                {
                    oracleTrConn.Rollback();
                    oracleTrConn.Disconnect();
                }
                result.Exception = ex;
                result.Status = Constant.ServiceResultStatus.Exception;

                return result;
            }
        }

        /// <summary>
        /// 修改出勤考核明细
        /// </summary>
        /// <param name="attendanceDetailEntity"></param>
        /// <param name="dsDetail"></param>
        /// <param name="userInfo"></param>
        /// <returns></returns>
        public static ServiceResultEntity EditAttendanceDetail(AttendanceDetailEntity attendanceDetailEntity, DataSet dsDetail, SUserInfo userInfo)
        {
            int rtn = 0;
            IDBTransaction oracleTrConn = ClsDbFactory.CreateDBTransaction(DataBaseType.Oracle, DataManager.ConnectionString);

            ServiceResultEntity result = new ServiceResultEntity();
            StringBuilder strSql = new StringBuilder();

            try
            {
                // One transaction covers the header update and the fine-rule changes below, so
                // they commit or roll back together.
                oracleTrConn.Connect();
                strSql.Clear();
                // OPTimeStamp in the WHERE clause works as an optimistic check. If the stored
                // timestamp no longer equals the one the entity carries, no row matches and the
                // update affects 0 rows.
                strSql.Append(@"Update TP_TAT_AttendanceDetail
                                Set RestmMode=:RestmMode,
                                    Monday=:Monday,
                                    Tuesday=:Tuesday,
                                    Wednesday=:Wednesday,
                                    Thursday=:Thursday,
                                    Friday=:Friday,
                                    Saturday=:Saturday,
                                    Sunday=:Sunday,
                                    RestDays=:RestDays,
                                    PunishMode=:PunishMode,
                                    UpdateUserID=:UpdateUserID
                               Where AttendanceID=:AttendanceID and JobsID=:JobsID and OPTimeStamp=:OPTimeStamp");

                // The parameters follow the placeholder order, SET columns first and then the
                // three WHERE keys, ending with OPTimeStamp bound as TimeStamp.
                OracleParameter[] para = {new OracleParameter(":RestmMode",OracleDbType.Int32, attendanceDetailEntity.RestmMode, ParameterDirection.Input),
                                                 new OracleParameter(":Monday", OracleDbType.Int32, attendanceDetailEntity.Monday, ParameterDirection.Input),
                                                  new OracleParameter(":Tuesday", OracleDbType.Int32, attendanceDetailEntity.Tuesday, ParameterDirection.Input),
                                                 new OracleParameter(":Wednesday", OracleDbType.Int32, attendanceDetailEntity.Wednesday, ParameterDirection.Input),
                                                 new OracleParameter(":Thursday", OracleDbType.Int32, attendanceDetailEntity.Thursday, ParameterDirection.Input),
                                                 new OracleParameter(":Friday", OracleDbType.Int32, attendanceDetailEntity.Friday, ParameterDirection.Input),
                                                 new OracleParameter(":Saturday", OracleDbType.Int32, attendanceDetailEntity.Saturday, ParameterDirection.Input),
                                                 new OracleParameter(":Sunday", OracleDbType.Int32, attendanceDetailEntity.Sunday, ParameterDirection.Input),
                                                 new OracleParameter(":RestDays", OracleDbType.Decimal, attendanceDetailEntity.RestDays, ParameterDirection.Input),
                                                 new OracleParameter(":PunishMode", OracleDbType.Int32, attendanceDetailEntity.PunishMode, ParameterDirection.Input),
                                                 new OracleParameter(":UpdateUserID", OracleDbType.Int32, userInfo.UserID, ParameterDirection.Input),
                                                 new OracleParameter(":AttendanceID",OracleDbType.Int32, attendanceDetailEntity.AttendanceID, ParameterDirection.Input),
                                                 new OracleParameter(":JobsID",OracleDbType.Int32, attendanceDetailEntity.JobsID, ParameterDirection.Input),
                                                 new OracleParameter(":OPTimeStamp",OracleDbType.TimeStamp, attendanceDetailEntity.OPTimeStamp, ParameterDirection.Input)
                                                 };

                rtn = rtn + oracleTrConn.ExecuteNonQuery(strSql.ToString(), para);

                // Fine rules are saved only when CopyId is 0. EditAttFinesRules runs on this same
                // open transaction, after the header update, and its return value is not used
                // here.
                if (attendanceDetailEntity.CopyId == 0)
                {
                    EditAttFinesRules(attendanceDetailEntity.AttendanceID,attendanceDetailEntity.JobsID, dsDetail, userInfo, oracleTrConn);
                }

                // rtn counts only the header update, not the fine-rule changes. Zero means the
                // timestamp check failed, so everything, including the fine-rule changes, is
                // rolled back and ConcurrencyError is reported.
                if (rtn == 0)
                {
                    oracleTrConn.Rollback();
                    oracleTrConn.Disconnect();
                    result.Status = Constant.ServiceResultStatus.ConcurrencyError;
                    result.Message = string.Format(Messages.MSG_CMN_W001, "出勤考核明细", "修改");
                }
                else
                {
                    // A header update that matched its row commits both the header and any
                    // fine-rule changes made above.
                    oracleTrConn.Commit();
                    oracleTrConn.Disconnect();
                    result.Status = Constant.ServiceResultStatus.Success;
                    result.Message = string.Format(Messages.MSG_CMN_I001, "出勤考核明细", "修改");
                }
                return result;
            }
            catch (Exception ex)
            {
                // Rollback here also discards any fine-rule changes already made on this
                // transaction.
                if (oracleTrConn.ConnState == ConnectionState.Open)
                {
                    oracleTrConn.Rollback();
                    oracleTrConn.Disconnect();
                }
                result.Exception = ex;
                result.Status = result.Status = Constant.ServiceResultStatus.Exception;

                return result;
            }
        }
        #endregion

    }
}
