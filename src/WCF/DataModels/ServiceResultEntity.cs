using System;
using System.Data;
using Brisalin.LANLEVO.PRD.Basics.BaseResources.Constant;

namespace Brisalin.LANLEVO.PRD.WCF.DataModels
{
    /// <summary>
    /// 服务端处理结果
    /// </summary>
    public class ServiceResultEntity
    {
        public ServiceResultStatus Status { get; set; }

        public string Message { get; set; }

        public DataSet Data { get; set; }

        public object Result { get; set; }

        public Exception Exception { get; set; }

        /// <summary>
        /// The validation code of a refused approval (-999 or -998).
        /// </summary>
        public int OtherStatus { get; set; }
    }
}
