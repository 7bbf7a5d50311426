using System;
using System.Collections.Generic;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic;

namespace DALLALIN.RMS.Models.ViewModels.MPos;

/// <summary>
/// 挂单响应
/// <para>快餐挂单成功后的响应数据</para>
/// </summary>
public class SnackHangOrderResponse
{
    /// <summary>
    /// 当前订单
    /// <para>挂单操作完成后的当前订单数据</para>
    /// </summary>
    public OrderLogicResult CurrentOrder { get; set; }
}


#region 挂单统计

/// <summary>
/// 快餐挂单数量请求
/// </summary>
public class SnackHangOrderCountRequest
{
}

#endregion

#region 挂单列表

/// <summary>
/// 快餐挂单列表请求
/// </summary>
public class SnackHangOrderListRequest
{
}

/// <summary>
/// 快餐挂单列表响应
/// </summary>
public class SnackHangOrderListResponse
{
    /// <summary>
    /// 挂单数量
    /// <para>当前挂单列表中的数量</para>
    /// </summary>
    public int HangOrderCount { get; set; }

    /// <summary>
    /// 挂单列表
    /// </summary>
    public List<SnackHangOrderItemVModel> Items { get; set; } = [];
}

/// <summary>
/// 快餐挂单项
/// </summary>
public class SnackHangOrderItemVModel
{
    /// <summary>
    /// 快餐挂单记录ID
    /// </summary>
    public long HangOrderId { get; set; }

    /// <summary>
    /// 消费ID
    /// </summary>
    public long ConsumptionId { get; set; }

    /// <summary>
    /// 挂单时间
    /// </summary>
    public DateTime CreatedOn { get; set; }

    /// <summary>
    /// 订单类型
    /// <para>0-堂食，1-外带，2-外卖，3-自提</para>
    /// </summary>
    public int OrderType { get; set; }

    /// <summary>
    /// 总实际金额
    /// </summary>
    public decimal TotalActualAmount { get; set; }

    /// <summary>
    /// 菜品名称列表
    /// <para>包含第一单和加单的所有菜品名称，按出餐单排序</para>
    /// </summary>
    public List<string> DishNames { get; set; } = [];
}


/// <summary>
/// 提取快餐挂单请求
/// </summary>
public class TakeSnackHangOrderRequest
{
    /// <summary>
    /// 快餐挂单记录ID
    /// </summary>
    public long HangOrderId { get; set; }
}

/// <summary>
/// 删除快餐挂单请求
/// </summary>
public class DeleteSnackHangOrderRequest
{
    /// <summary>
    /// 快餐挂单记录ID
    /// </summary>
    public long HangOrderId { get; set; }
}

#endregion

#region 海鲜餐厅功能

/// <summary>
/// 快餐挂单操作统一响应
/// </summary>
public class SnackHangOrderOperationResponse
{
    /// <summary>
    /// 当前订单（操作后）
    /// </summary>
    public OrderLogicResult CurrentOrder { get; set; }

    /// <summary>
    /// 挂单数量
    /// <para>当前挂单列表中的数量</para>
    /// </summary>
    public int HangOrderCount { get; set; }

    /// <summary>
    /// 挂单列表
    /// </summary>
    public List<SnackHangOrderItemVModel> Items { get; set; } = [];
}

/// <summary>
/// 快餐挂单操作结果
/// </summary>
public class SnackHangOrderOperationResult
{
    /// <summary>
    /// 是否成功
    /// </summary>
    public SnackHangOrderResultType ResultType { get; set; }

    /// <summary>
    /// Order amount logic after the hang operation; it is not wrapped as serialized data the way
    /// OrderLogicResult is.
    /// </summary>
    public ConsumptionLogic OrderLogic { get; set; }
}

#endregion
