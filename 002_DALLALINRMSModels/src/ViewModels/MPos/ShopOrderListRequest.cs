using System.Collections.Generic;
using DALLALIN.RMS.Models.Entitys;
using DALLALIN.RMS.Models.ViewModels.Order;

namespace DALLALIN.RMS.Models.ViewModels.MPos;

/// <summary>
/// 商铺订单列表请求
/// </summary>
public class ShopOrderListRequest
{
    /// <summary>
    /// 搜索关键词维度
    /// <para><see cref="ShopOrderKeywordDimension"/></para>
    /// </summary>
    public int KeywordDimension { get; set; }

    /// <summary>
    /// 订单状态
    /// <para><see cref="ShopOrderStatus"/></para>
    /// </summary>
    public int OrderStatus { get; set; }

    /// <summary>
    /// 关键词
    /// <para>根据订单类型搜索-台号/流水号/前台取餐码/后厨取餐码</para>
    /// </summary>
    public string Keyword { get; set; } = string.Empty;

    /// <summary>
    /// 当前第几页
    /// </summary>
    public int CurrentPage { get; set; } = 1;

    /// <summary>
    /// 页面显示条数
    /// </summary>
    public int PageSize { get; set; } = 20;

    /// <summary>
    /// 过滤条件
    /// </summary>
    public ShopOrderFilterViewModel FilterParam { get; set; } = new();
}

/// <summary>
/// 商铺订单列表响应
/// </summary>
public class ShopOrderListResult
{
    /// <summary>
    /// 总条数
    /// </summary>
    public int TotalCount { get; set; }

    /// <summary>
    /// 订单列表
    /// </summary>
    public List<PosConsumptionInfo> List { get; set; } = [];
}
