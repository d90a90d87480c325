/*
 * The logged-in account and user passed to each service call.
 */
namespace Brisalin.LANLEVO.PRD.Service.DataModels
{
    /// <summary>
    /// 登录用户信息
    /// </summary>
    public class SUserInfo
    {
        public int AccountID { get; set; }

        public int UserID { get; set; }
    }
}
