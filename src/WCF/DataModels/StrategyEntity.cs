using System;

namespace Brisalin.LANLEVO.PRD.WCF.DataModels
{
    /// <summary>
    /// 策略（主表）共通项目。The nullable members are search filters that may be left empty.
    /// </summary>
    public abstract class StrategyEntity
    {
        public string Remarks { get; set; }

        public int? AuditStatus { get; set; }

        public int CopyId { get; set; }

        public DateTime OPTimeStamp { get; set; }
    }
}
