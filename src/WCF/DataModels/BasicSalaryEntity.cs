/*
 * A basic salary policy by account month, with a salary type that a search may leave empty.
 */
namespace Brisalin.LANLEVO.PRD.WCF.DataModels
{
    /// <summary>
    /// 基本工资策略
    /// </summary>
    public class BasicSalaryEntity : AccountMonthStrategyEntity
    {
        public int BasicSalaryID { get; set; }

        public string BasicSalaryName { get; set; }

        public int? SalaryType { get; set; }
    }
}
