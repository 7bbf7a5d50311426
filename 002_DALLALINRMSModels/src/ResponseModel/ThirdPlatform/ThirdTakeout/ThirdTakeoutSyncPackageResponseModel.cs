using DALLALIN.RMS.Models.Entitys;

namespace DALLALIN.RMS.Models.ResponseModel.ThirdPlatform.ThirdTakeout;

/// <summary>
/// 三方外卖订单同步包响应模型
/// 用于返回本地订单信息及相关事件记录
/// </summary>
public class ThirdTakeoutSyncPackageResponseModel
{
    /// <summary>
    /// 订单列表
    /// </summary>
    public List<TpThirdTakeoutOrderInfo> Orders { get; set; } = new List<TpThirdTakeoutOrderInfo>();
    
    /// <summary>
    /// 订单事件列表
    /// </summary>
    public List<TpThirdTakeoutOrderEventInfo> OrderEvents { get; set; } = new List<TpThirdTakeoutOrderEventInfo>();
    
    /// <summary>
    /// 最后一个事件的Id
    /// </summary>
    public long LastEventId { get; set; }
    
    /// <summary>
    /// 是否有更多数据
    /// </summary>
    public bool HasMoreData { get; set; }
}
