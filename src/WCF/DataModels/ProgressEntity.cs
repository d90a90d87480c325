/*
 * A progress assessment policy: an id and a name over the shared assessment fields.
 */
namespace Brisalin.LANLEVO.PRD.WCF.DataModels
{
    /// <summary>
    /// 进度考核策略
    /// </summary>
    public class ProgressEntity : AssessmentStrategyEntity
    {
        public int ProgressID { get; set; }

        public string ProgressName { get; set; }
    }
}
