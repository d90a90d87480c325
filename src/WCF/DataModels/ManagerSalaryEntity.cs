/*
 * A management post salary policy: only an id and a name beside the account-month fields.
 */
namespace Brisalin.LANLEVO.PRD.WCF.DataModels
{
    /// <summary>
    /// 管理岗位工资策略
    /// </summary>
    public class ManagerSalaryEntity : AccountMonthStrategyEntity
    {
        public int ManagerSalaryID { get; set; }

        public string ManagerSalaryName { get; set; }
    }
}
