using System;
using System.Data;
using Brisalin.LANLEVO.PRD.Basics.DataAccess;
using Brisalin.LANLEVO.PRD.Service.DataModels;

namespace Brisalin.LANLEVO.PRD.Service.CommonModuleLogic
{
    /// <summary>
    /// 共通逻辑
    /// </summary>
    public class CommonModuleLogic
    {
        /// <summary>
        /// 取得系统账务日期: the accounting date of TP_MST_SystemDate (SystemDateType 1), read through
        /// the caller's transaction, not the server clock.
        /// </summary>
        public static DateTime GetAccountDate(IDBTransaction trConn, SUserInfo userInfo)
        {
            DataTable dt = trConn.GetSqlResultToDt("Select DateValue from TP_MST_SystemDate Where SystemDateType = 1");
            return Convert.ToDateTime(dt.Rows[0]["DateValue"]);
        }
    }
}
