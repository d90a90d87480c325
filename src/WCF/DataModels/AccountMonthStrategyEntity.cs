using System;

namespace Brisalin.LANLEVO.PRD.WCF.DataModels
{
    /// <summary>
    /// 按结算月的策略：BeginAccountMonth is the start month and, in a search, the lower bound of it.
    /// </summary>
    public abstract class AccountMonthStrategyEntity : StrategyEntity
    {
        public DateTime? BeginAccountMonth { get; set; }

        public DateTime? BeginAccountMonthEnd { get; set; }

        public DateTime? EndAccountMonth { get; set; }

        public DateTime? EndAccountMonthEnd { get; set; }
    }
}
