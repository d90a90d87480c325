/*
 * One job's settings under an attendance policy: a rest mode with a value for each weekday, the
 * rest days and a punish mode. It derives from no policy base, so it declares its own CopyId and
 * OPTimeStamp.
 */
using System;

namespace Brisalin.LANLEVO.PRD.WCF.DataModels
{
    /// <summary>
    /// 出勤考核明细：one job's rest and punish settings under an attendance policy.
    /// </summary>
    public class AttendanceDetailEntity
    {
        public int AttendanceID { get; set; }

        public int JobsID { get; set; }

        public int RestmMode { get; set; }

        public int Monday { get; set; }

        public int Tuesday { get; set; }

        public int Wednesday { get; set; }

        public int Thursday { get; set; }

        public int Friday { get; set; }

        public int Saturday { get; set; }

        public int Sunday { get; set; }

        public decimal RestDays { get; set; }

        public int PunishMode { get; set; }

        public int CopyId { get; set; }

        public DateTime OPTimeStamp { get; set; }
    }
}
