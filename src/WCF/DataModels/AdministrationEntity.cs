/*
 * An administration assessment policy: its id, name and type on top of the shared assessment
 * fields.
 */
namespace Brisalin.LANLEVO.PRD.WCF.DataModels
{
    /// <summary>
    /// 行政考核策略
    /// </summary>
    public class AdministrationEntity : AssessmentStrategyEntity
    {
        public int AdministrationID { get; set; }

        public string AdministrationName { get; set; }

        public int? AdministrationType { get; set; }
    }
}
