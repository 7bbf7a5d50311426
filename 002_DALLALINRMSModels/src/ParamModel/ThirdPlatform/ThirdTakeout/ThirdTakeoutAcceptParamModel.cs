using DALLALIN.RMS.BusinessLogicCommon.Enums.ThirdPlatform;

namespace DALLALIN.RMS.Models.ParamModel.ThirdPlatform.ThirdTakeout
{
    /// <summary>
    /// 外卖接单的扩展参数（随操作请求的 ExtendParams 以 json 传给云端）：接单时关联的本地消费单
    /// </summary>
    public class ThirdTakeoutAcceptParamModel
    {
        /// <summary>
        /// 消费单Id
        /// </summary>
        public long ConsumptionId { get; set; }

        /// <summary>
        /// 消费单号
        /// </summary>
        public string ConsumptionSerialNumber { get; set; }

        /// <summary>
        /// 消费单操作
        /// </summary>
        public ThirdTakeoutConsumptionOperationType OperationType { get; set; }
    }
}
