namespace Brisalin.LANLEVO.PRD.Basics.BaseResources.Constant
{
    /// <summary>
    /// 审批状态。Every name here means approved (AuditStatus 1 in the database).
    /// </summary>
    public enum AuditStatus
    {
        Approved = 1,
        AuditPass = Approved,
        Approval = Approved,
        Audited = Approved,
        AUDIT_OK = Approved,
        True = Approved
    }
}
