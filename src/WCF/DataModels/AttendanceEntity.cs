/*
 * An attendance policy header, searched by the account-month range its base class gives.
 */
namespace Brisalin.LANLEVO.PRD.WCF.DataModels
{
    /// <summary>
    /// 出勤考核策略
    /// </summary>
    public class AttendanceEntity : AccountMonthStrategyEntity
    {
        public int AttendanceID { get; set; }

        public string AttendanceName { get; set; }
    }
}
