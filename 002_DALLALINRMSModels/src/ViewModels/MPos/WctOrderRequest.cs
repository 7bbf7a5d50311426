using DALLALIN.RMS.Models.Entitys;
using System.Collections.Generic;

namespace DALLALIN.RMS.Models.ViewModels.MPos
{
    /// <summary>
    /// 获取微推餐订单列表请求
    /// </summary>
    public class GetWctOrdersRequest
    {
        /// <summary>
        /// 状态筛选
        /// <para>-1/0/2=待接单(result=0), 其他=指定状态</para>
        /// </summary>
        public int Status { get; set; } = 1;
        /// <summary>
        /// 页码
        /// <para>从1开始，最大9999</para>
        /// </summary>
        public int PageIndex { get; set; } = 1;
        /// <summary>
        /// 每页数量
        /// <para>范围1-100</para>
        /// </summary>
        public int PageSize { get; set; } = 20;
    }

    /// <summary>
    /// 获取微推餐订单列表响应
    /// </summary>
    public class GetWctOrdersResult
    {
        /// <summary>
        /// 总记录数
        /// </summary>
        public int TotalCount { get; set; }
        /// <summary>
        /// 待处理订单数（状态=已下单 或 需确认）
        /// </summary>
        public int NewOrderCount { get; set; }
        /// <summary>
        /// 微推餐订单列表
        /// </summary>
        public List<PosWctOrderInfo> List { get; set; } = new List<PosWctOrderInfo>();
    }

    /// <summary>
    /// 接受微推餐订单请求
    /// </summary>
    public class AcceptWctOrderRequest
    {
        /// <summary>
        /// 微推餐订单ID（本地数据库ID）
        /// </summary>
        public long Id { get; set; }
        /// <summary>
        /// 云端订单ID（用于调用云端API）
        /// </summary>
        public long OnlineDataId { get; set; }
    }

    /// <summary>
    /// 拒绝微推餐订单请求
    /// </summary>
    public class RejectWctOrderRequest
    {
        /// <summary>
        /// 微推餐订单ID（本地数据库ID）
        /// </summary>
        public long Id { get; set; }
        /// <summary>
        /// 云端订单ID（用于调用云端API）
        /// </summary>
        public long OnlineDataId { get; set; }
        /// <summary>
        /// 关联的消费订单ID（用于解除预约关联）
        /// </summary>
        public long ConsumptionId { get; set; }
    }

    /// <summary>
    /// 接受/拒绝微推餐订单结果
    /// </summary>
    public class WctOrderOperationResult
    {
        /// <summary>
        /// 是否成功
        /// </summary>
        public bool Success { get; set; }
        /// <summary>
        /// 错误信息
        /// </summary>
        public string ErrMsg { get; set; } = "";
    }
}
