using DALLALIN.RMS.BusinessLogicCommon.Enums.ThirdPlatform;
using DALLALIN.RMS.Models.Entitys;

namespace DALLALIN.RMS.Models.ResponseModel.ThirdPlatform.ThirdTakeout;

/// <summary>
/// Result of one operation on a third-party takeout order.
/// </summary>
public class ThirdOrderOperateResponseModel
{
    /// <summary>
    /// 接口处理响应码
    /// </summary>
    public bool IsSuccess { get; set; }
    /// <summary>
    /// 处理结果提示
    /// </summary>
    public string Message { get; set; } = "";

    /// <summary>
    /// 三方外卖订单Id(唯一)
    /// </summary>
    public string ThirdOrderId { get; set; } = "";

    /// <summary>
    /// 三方外卖订单
    /// </summary>
    public TpThirdTakeoutOrderInfo ThirdTakeoutOrder { get; set; }
    
    /// <summary>
    /// 操作类型
    /// </summary>
    public ThirdTakeoutOperationType OperateType { get; set; } 
    
    /// <summary>
    /// 操作时间
    /// </summary>
    public DateTime OperateTime { get; set; } = DateTime.Now;

    /// <summary>
    /// 操作后的订单状态
    /// </summary>
    public ThirdTakeoutOrderStatus NewOrderStatus { get; set; }

    /// <summary>
    /// 错误码
    /// </summary>
    public string ErrorCode { get; set; } = "";

    /// <summary>
    /// 错误详情（上下文JSON）
    /// </summary>
    public string ErrorDetails { get; set; } = "";

    /// <summary>
    /// 业务特定数据（JSON，例如轮询时的新单列表）
    /// </summary>
    public string ExtendData { get; set; } = "";
}
