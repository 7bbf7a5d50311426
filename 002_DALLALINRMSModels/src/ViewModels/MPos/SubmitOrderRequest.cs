using System.Collections.Generic;
using DALLALIN.RMS.Models.ViewModels.Consumption;

namespace DALLALIN.RMS.Models.ViewModels.MPos;

/// <summary>
/// 提交订单请求
/// </summary>
public class SubmitOrderRequest
{
    /// <summary>
    /// 消费ID
    /// <para>首次点菜为0</para>
    /// </summary>
    public long ConsumptionId { get; set; }

    /// <summary>
    /// 购物车内容（JSON格式）
    /// </summary>
    public string CartContent { get; set; }

    /// <summary>
    /// 是否继续加菜
    /// <para>如果为true，已点菜品会转为历史订单（isShowR=0）</para>
    /// </summary>
    public bool ContinueOrdering { get; set; }

    /// <summary>
    /// 是否打印厨购单
    /// </summary>
    public bool PrintKitchenOrder { get; set; }

    /// <summary>
    /// 是否打印顾客菜单
    /// </summary>
    public bool PrintCustomerMenu { get; set; }

    /// <summary>
    /// 订单上下文类型
    /// <para>0门店 1零售</para>
    /// </summary>
    public MPosOrderContextType OrderContextType { get; set; } = MPosOrderContextType.Restaurant;

    /// <summary>
    /// 收银下单传递的必点分组标识列表
    /// <para>用于验证购物车中必点分组的状态是否发生变化（如划菜），防止用户选了必点分组但必点菜品不在购物车中导致下单失败</para>
    /// <para>格式: "周期POSID-类型-ID"，如 "0012222-1-11"</para>
    /// </summary>
    public List<string> GroupUniKeys { get; set; } = new List<string>();
}

#region MPos-快餐下单专用接口

/// <summary>
/// 快餐加菜前获取出餐配置（一加单/二出餐单）
/// <para>根据并台订单数量决定走一加单还是二出餐单</para>
/// </summary>
public class GetSaveOrderMustItemsRequest
{
    /// <summary>
    /// 消费ID
    /// <para>0表示首次点菜（无已保存订单）</para>
    /// </summary>
    public long ConsumptionId { get; set; }

    /// <summary>
    /// 订单上下文类型
    /// <para>0门店 1零售</para>
    /// </summary>
    public MPosOrderContextType OrderContextType { get; set; } = MPosOrderContextType.Restaurant;
}

/// <summary>
/// 快餐加菜前获取出餐配置结果
/// </summary>
public class GetSaveOrderMustItemsResult
{
    /// <summary>
    /// 出餐必点数据
    /// <para>SaveOrderMustItems 字段反序列化后的列表（已按 groupbyCB 返回类型应用排序规则）</para>
    /// </summary>
    public List<SaveOrderMustItemVModel> MustItems { get; set; } = new();
}

/// <summary>
/// 自动修改分单会员原价请求
/// <para>点击消费->进入快餐餐包页面-提交前进行会员改价，修改按单分开分别的订单原价，返回切换原价后的购物车</para>
/// </summary>
public class AutoChangeOriginalItemPriceRequest
{
    /// <summary>
    /// 消费ID
    /// <para>0表示首次点菜（无已保存订单）</para>
    /// </summary>
    public long ConsumptionId { get; set; }

    /// <summary>
    /// 订单上下文类型
    /// <para>0门店 1零售</para>
    /// </summary>
    public MPosOrderContextType OrderContextType { get; set; } = MPosOrderContextType.Restaurant;

    /// <summary>
    /// 分单菜品内容（依次对应出餐单——第1单、加单——第n出餐顺序）
    /// <para>
    /// key 为 CartItem.ItemKeyId（与购物车 CartItem 同一套键），
    /// value 为该项在改价后的新 OriginalPrice（0 表示不需要改价）
    /// </para>
    /// </summary>
    public Dictionary<string, decimal> ItemKeyPriceMaps { get; set; } = [];
}

/// <summary>
/// 提交快餐加菜时设置出餐组范围请求
/// <para>设置当次加菜（多入口组合加菜）范围，返回新的组范围</para>
/// </summary>
public class SetGroupSaveOrderDishRangeRequest
{
    /// <summary>
    /// 消费ID
    /// <para>0表示首次点菜（无已保存订单）</para>
    /// </summary>
    public long ConsumptionId { get; set; }

    /// <summary>
    /// 订单上下文类型
    /// <para>0门店 1零售</para>
    /// </summary>
    public MPosOrderContextType OrderContextType { get; set; } = MPosOrderContextType.Restaurant;

    /// <summary>
    /// 当前加菜的出餐分组订单Id列表（不传或传空则返回全部）
    /// </summary>
    public List<long> OrderIds { get; set; } = [];
}

#endregion

#region MPos-快餐保存加菜专用接口

/// <summary>
/// 提交订单结果
/// </summary>
public class SubmitOrderResult
{
    /// <summary>
    /// 购物车的最新内容（返回给客户端全量替换）
    /// </summary>
    public string CartContent { get; set; }

    /// <summary>
    /// 操作日志Id
    /// </summary>
    public long OrderLogId { get; set; }
}

/// <summary>
/// 快餐加菜请求
/// <para>用于快餐/外卖外带/自提订单的加菜场景</para>
/// </summary>
public class SaveSnackOrderRequest
{
    /// <summary>
    /// 消费ID
    /// <para>快餐必须传递已有订单ID</para>
    /// </summary>
    public long ConsumptionId { get; set; }

    /// <summary>
    /// 是否打印出餐单
    /// </summary>
    public bool PrintKitchenOrder { get; set; }

    /// <summary>
    /// 收银下单传递的必点分组标识列表
    /// <para>用于验证购物车中必点分组的状态是否发生变化（如划菜），防止用户选了必点分组但必点菜品不在购物车中导致下单失败</para>
    /// <para>格式: "周期POSID-类型-ID"，如 "0012222-1-11"</para>
    /// </summary>
    public List<string> GroupUniKeys { get; set; } = new List<string>();
}

/// <summary>
/// 快餐加菜结果
/// </summary>
public class SaveSnackOrderResult
{
    /// <summary>
    /// 是否创建了新的订单
    /// <para>true表示由于加菜数量超过当前连续单的限制，自动创建了新的连续单</para>
    /// </summary>
    public bool CreateNewOrder { get; set; }
}

#endregion
