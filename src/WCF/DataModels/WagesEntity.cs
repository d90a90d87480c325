/*
 * A wage rate policy by account month, with a salary type that a search may leave empty.
 */
namespace Brisalin.LANLEVO.PRD.WCF.DataModels
{
    /// <summary>
    /// 工价策略
    /// </summary>
    public class WagesEntity : AccountMonthStrategyEntity
    {
        public int WagesID { get; set; }

        public string WagesName { get; set; }

        public int? SalaryType { get; set; }
    }
}
