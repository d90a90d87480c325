/*
 * A quality assessment policy: an id and a name over the shared assessment fields.
 */
namespace Brisalin.LANLEVO.PRD.WCF.DataModels
{
    /// <summary>
    /// 质量考核策略
    /// </summary>
    public class QualityEntity : AssessmentStrategyEntity
    {
        public int QualityID { get; set; }

        public string QualityName { get; set; }
    }
}
