using DALLALIN.RMS.BusinessLogicCommon.Enums.ThirdPlatform;

namespace DALLALIN.RMS.Models.ParamModel.ThirdPlatform.ThirdTakeout
{
    /// <summary>
    /// 第三方平台订单操作请求
    /// </summary>
    public class ThirdOrderOperateRequestModel
    {
        /// <summary>
        /// 订单Id
        /// </summary>
        public long OrderId { get; set; }
        /// <summary>
        /// 操作类型
        /// </summary>
        public ThirdTakeoutOperationType OperationType { get; set; }
        /// <summary>
        /// 操作原因
        /// </summary>
        public string Reason { get; set; } = "";
        /// <summary>
        /// 操作人
        /// </summary>
        public int UserId { get; set; }
        /// <summary>
        /// 扩展参数，具体根据第三方平台实现
        /// </summary>
        public string ExtendParams { get; set; } = "";
        /// <summary>
        /// 是否调用第三方接口
        /// </summary>
        public bool IsCallThirdApi { get; set; }
    }
}
