/*
 * A defect fine policy by account month. Coefficient is a plain decimal, so it always holds a
 * value and cannot be left empty the way the nullable filters can.
 */
namespace Brisalin.LANLEVO.PRD.WCF.DataModels
{
    /// <summary>
    /// 缺陷扣罚策略
    /// </summary>
    public class DefectFineEntity : AccountMonthStrategyEntity
    {
        public int DefectFineID { get; set; }

        public string DefectFineName { get; set; }

        public int? SalaryType { get; set; }

        public int? DefectFine { get; set; }

        public int? FineType { get; set; }

        public decimal Coefficient { get; set; }
    }
}
