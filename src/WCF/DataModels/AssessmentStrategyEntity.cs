using System;

namespace Brisalin.LANLEVO.PRD.WCF.DataModels
{
    /// <summary>
    /// 考核策略（质量、进度、行政）：BeginAccountMonthStart is the start month and, in a search, the
    /// lower bound of it.
    /// </summary>
    public abstract class AssessmentStrategyEntity : StrategyEntity
    {
        public int? SalaryType { get; set; }

        public DateTime? BeginAccountMonthStart { get; set; }

        public DateTime? BeginAccountMonthEnd { get; set; }

        public DateTime? EndAccountMonthStart { get; set; }

        public DateTime? EndAccountMonthEnd { get; set; }
    }
}
