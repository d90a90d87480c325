namespace Brisalin.LANLEVO.PRD.Basics.BaseResources.Constant
{
    /// <summary>
    /// 服务端处理结果状态。Each outcome has several names; the names of one outcome share its value.
    /// </summary>
    public enum ServiceResultStatus
    {
        // 处理成功
        Success = 1,
        Normal = Success,
        SUCCESS = Success,
        SUCCESSFUL = Success,

        // 没有数据，或没有写入任何行
        NoData = -101,
        Failure = NoData,
        Failed = NoData,
        SaveErrWithAlert = NoData,
        Fault = NoData,
        OperationError = NoData,
        NotNormalNoFind = NoData,
        NO_DATA = NoData,
        NoModifyData = NoData,
        NOTUPDATE = NoData,

        // 数据已被他人修改（OPTimeStamp不一致）
        OPTimeStampError = -102,
        ConcurrencyError = OPTimeStampError,
        SaveErrWithConcurrency = OPTimeStampError,
        Updated = OPTimeStampError,
        Update = OPTimeStampError,
        Modified = OPTimeStampError,
        SetTimeStampError = OPTimeStampError,
        FAILURE = OPTimeStampError,
        OTHERCHANGED = OPTimeStampError,

        // 验证未通过
        Warning = -103,
        Validate = Warning,
        Validataion = Warning,
        FurtherInformation = Warning,
        CanNotDo = Warning,
        OTHER = Warning,
        VALIDATIONFAILED = Warning,

        // 发生异常
        Exception = -100,
        SqlError = Exception,
        SaveErrWithException = Exception,
        Fatal = Exception,
        SysException = Exception,
        MyException = Exception,
        EXCEPTION = Exception,
        ERROR = Exception
    }
}
