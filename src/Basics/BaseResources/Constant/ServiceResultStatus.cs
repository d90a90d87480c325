namespace Brisalin.LANLEVO.PRD.Basics.BaseResources.Constant
{
    /// <summary>
    /// 服务端处理结果状态
    /// </summary>
    public enum ServiceResultStatus
    {
        // 处理成功
        Success = 1,

        // 没有数据，或没有写入任何行
        NoData = -101,

        // 数据已被他人修改（OPTimeStamp不一致）
        ConcurrencyError = -102,

        // 验证未通过
        Warning = -103,

        // 发生异常
        Exception = -100
    }
}
