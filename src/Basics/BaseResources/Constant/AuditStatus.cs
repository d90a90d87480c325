namespace Brisalin.LANLEVO.PRD.Basics.BaseResources.Constant
{
    /// <summary>
    /// 审批状态。Approved is AuditStatus 1 in the database.
    /// </summary>
    public enum AuditStatus
    {
        Approved = 1
    }
}
