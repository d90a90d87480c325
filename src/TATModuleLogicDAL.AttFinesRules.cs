/*
 * Saves the attendance fine rules for one attendance and job pair back to the TP_TAT_AttFinesRules
 * table. Each row of the first table in the supplied DataSet becomes an insert, update or delete
 * according to its RowState, and all of these run inside one transaction. The caller may pass an
 * open transaction to fold this work into a larger unit. If it passes null, the method opens,
 * commits or rolls back, and closes its own transaction.
 */
using System;
using System.Linq;
using System.Text;
using System.Data;
using Brisalin.LANLEVO.PRD.Basics.BaseResources;
using Brisalin.LANLEVO.PRD.Basics.DataAccess;
using Brisalin.LANLEVO.PRD.Service.CommonModuleLogic;
using Oracle.DataAccess.Client;
using Constant = Brisalin.LANLEVO.PRD.Basics.BaseResources.Constant;


namespace Brisalin.LANLEVO.PRD.Service.TATModuleLogic
{
    public partial class TATModuleLogicDAL
    {
        /// <summary>
        /// 出勤考核设置细节
        /// </summary>
        public static WCF.DataModels.ServiceResultEntity EditAttFinesRules(int AttendanceID,int JobsID,DataSet dsDetail, Service.DataModels.SUserInfo userInfo, IDBTransaction oracleTrConn)
        {
            // Running total of rows affected by all the statements; it is only checked when the
            // method owns the transaction.
            int iResult = 0;
            bool autoCommit = false;
            // A null transaction means this call owns it, and autoCommit records that; only then
            // does the method connect, commit, roll back and disconnect. A supplied transaction is
            // used as is, so the caller must already have connected it.
            if (oracleTrConn == null)
            {
                oracleTrConn = ClsDbFactory.CreateDBTransaction(DataBaseType.Oracle, DataManager.ConnectionString);
                autoCommit = true;
            }
            WCF.DataModels.ServiceResultEntity returnEntity = new WCF.DataModels.ServiceResultEntity();

            StringBuilder strSQLCmd = new StringBuilder();
            try
            {
                if (autoCommit)
                {
                    oracleTrConn.Connect();
                }
                // Only the first table is read, and rows in the Unchanged or Detached state fall
                // through every branch without producing a statement.
                DataTable dt = dsDetail.Tables[0];
                foreach (DataRow row in dt.Rows)
                {
                    if (row.RowState == DataRowState.Added)
                    {
                        strSQLCmd.Clear();
                        strSQLCmd.Append(@"Insert into TP_TAT_AttFinesRules(AttendanceID,JobsID,BeginAbsentDays,
                                            EndAbsentDays,PunishAmount,AccountID,
                                            CreateUserID,UpdateUserID)
                                       Values(:AttendanceID,:JobsID,:BeginAbsentDays,:EndAbsentDays,
                                            :PunishAmount,:AccountID,
                                            :CreateUserID,:UpdateUserID)"
                                 );
                        // AttendanceID and JobsID come from the method arguments, not from the
                        // row, so every inserted rule is tied to the pair being edited; the
                        // account and audit user columns are filled from userInfo.
                        OracleParameter[] oraSQLParameters = new OracleParameter[]{                            
                            new OracleParameter(":AttendanceID",OracleDbType.Int32,AttendanceID,ParameterDirection.Input),
                            new OracleParameter(":JobsID",OracleDbType.Int32,JobsID,ParameterDirection.Input),
                            new OracleParameter(":BeginAbsentDays",OracleDbType.Decimal,row["BeginAbsentDays"],ParameterDirection.Input),
                            new OracleParameter(":EndAbsentDays",OracleDbType.Decimal,row["EndAbsentDays"],ParameterDirection.Input),
                            new OracleParameter(":PunishAmount",OracleDbType.Decimal,row["PunishAmount"],ParameterDirection.Input),                           
                            new OracleParameter(":AccountID",OracleDbType.Int32,userInfo.AccountID,ParameterDirection.Input),
                            new OracleParameter(":CreateUserID",OracleDbType.Int32,userInfo.UserID,ParameterDirection.Input),
                            new OracleParameter(":UpdateUserID",OracleDbType.Int32,userInfo.UserID,ParameterDirection.Input)
                        };
                        iResult += oracleTrConn.ExecuteNonQuery(strSQLCmd.ToString(), oraSQLParameters);
                    }
                    else if(row.RowState == DataRowState.Modified){
                        strSQLCmd.Clear();
                        // The WHERE clause also requires the AttendanceID and JobsID arguments, so
                        // a FinesRulesID belonging to another pair matches nothing and adds 0 to
                        // iResult.
                        strSQLCmd.Append(@"Update TP_TAT_AttFinesRules
                                       Set BeginAbsentDays=:BeginAbsentDays,
                                           EndAbsentDays=:EndAbsentDays,
                                           PunishAmount=:PunishAmount,
                                           UpdateUserID=:UpdateUserID
                                           Where AttendanceID=:AttendanceID and JobsID=:JobsID and FinesRulesID=:FinesRulesID"
                                        );
                        // Parameters are listed in the same order as their placeholders appear in
                        // the statement above.
                        OracleParameter[] oraSQLParameters = new OracleParameter[]{
                            new OracleParameter(":BeginAbsentDays",OracleDbType.Decimal,row["BeginAbsentDays"],ParameterDirection.Input),
                            new OracleParameter(":EndAbsentDays",OracleDbType.Decimal,row["EndAbsentDays"],ParameterDirection.Input),
                            new OracleParameter(":PunishAmount",OracleDbType.Decimal,row["PunishAmount"],ParameterDirection.Input),                            
                            new OracleParameter(":UpdateUserID",OracleDbType.Int32,userInfo.UserID,ParameterDirection.Input),
                            new OracleParameter(":AttendanceID",OracleDbType.Int32,AttendanceID,ParameterDirection.Input),
                            new OracleParameter(":JobsID",OracleDbType.Int32,JobsID,ParameterDirection.Input),
                            new OracleParameter(":FinesRulesID",OracleDbType.Int32,row["FinesRulesID"],ParameterDirection.Input)
                        };
                        iResult += oracleTrConn.ExecuteNonQuery(strSQLCmd.ToString(), oraSQLParameters);
                    }
                    else if (row.RowState == DataRowState.Deleted )
                    {
                        // A Deleted row's current values cannot be read, so RejectChanges restores
                        // the row before FinesRulesID is read from it; as a side effect, the row
                        // is no longer marked Deleted in the caller's DataSet.
                        row.RejectChanges();
                        strSQLCmd.Clear();
                        strSQLCmd.Append(@"Delete from TP_TAT_AttFinesRules
                                       Where AttendanceID=:AttendanceID and JobsID=:JobsID and FinesRulesID=:FinesRulesID"
                                        );
                        OracleParameter[] oraSQLParameters = new OracleParameter[]{
                            new OracleParameter(":AttendanceID",OracleDbType.Int32,AttendanceID,ParameterDirection.Input),
                            new OracleParameter(":JobsID",OracleDbType.Int32,JobsID,ParameterDirection.Input),
                            new OracleParameter(":FinesRulesID",OracleDbType.Int32,row["FinesRulesID"],ParameterDirection.Input)
                        };
                        iResult += oracleTrConn.ExecuteNonQuery(strSQLCmd.ToString(), oraSQLParameters);

                        strSQLCmd.Clear();

                    }
                }
                                   
                // With a caller-owned transaction, the method returns a new entity without setting
                // Status or Message, and leaves the commit or rollback, along with the iResult
                // count, to the caller.
                if (!autoCommit)
                {
                    return returnEntity;
                }
                // When zero rows are affected, the method rolls back and reports NoData. Examples
                // are a table holding only unchanged rows, or one modified row whose keys match
                // nothing. Two inserts plus that unmatched update give iResult 2, so everything is
                // committed.
                if (autoCommit && iResult == 0)
                {
                    oracleTrConn.Rollback();
                    oracleTrConn.Disconnect();
                    returnEntity.Status = Constant.ServiceResultStatus.NoData;
                    returnEntity.Message = string.Format(Messages.MSG_CMN_W001, "出勤考核明细", "新建");
                }
                else
                {
                    // Commit runs before Disconnect, so the changes are made permanent before the
                    // connection this method opened is closed.
                    oracleTrConn.Commit();
                    oracleTrConn.Disconnect();
                    returnEntity.Status = Constant.ServiceResultStatus.Success;
                    returnEntity.Message = string.Format(Messages.MSG_CMN_I001, "出勤考核明细", "新建");
                }
                return returnEntity;
            }
            catch (Exception ex)
            {
                // A transaction this method opened is rolled back and disconnected; then the
                // exception is rethrown ("throw ex" resets the stack trace).
                if (autoCommit && oracleTrConn.ConnState == ConnectionState.Open)
                {
                    oracleTrConn.Rollback();
                    oracleTrConn.Disconnect();
                }
                throw ex;
            }
        }
    }
}
