using DALLALIN.RMS.BusinessLogicCommon.BizJosnConfig.Saleout;
using DALLALIN.RMS.BusinessLogicCommon.Models;
using System.Collections.Generic;

namespace DALLALIN.RMS.Models.ViewModels.MPos;

/// <summary>
/// 保存沽清请求参数
/// </summary>
public class SaveSaleoutRequest
{
    /// <summary>
    /// 沽清详细数据
    /// </summary>
    public SaleOutVModel SaleOutModel { get; set; }

    /// <summary>
    /// 是否沽清全部
    /// <para>沽清全部占用最初创建沽清记录的成员Id，可以防止当天多次创建沽清项丢失沽清表中会员Id</para>
    /// </summary>
    public bool IsAllSaleout { get; set; }

    /// <summary>
    /// 沽清周期模式时间跨度明细
    /// </summary>
    public List<SaleOutCycleModeTimespanVModel> TimespanConfigList { get; set; } = [];
}


/// <summary>
/// 批量保存沽清请求参数
/// </summary>
public class SaveSaleoutsRequest
{
    /// <summary>
    /// 沽清详细数据
    /// </summary>
    public SaleOutVModel SaleOutModel { get; set; }

    /// <summary>
    /// 是否沽清全部
    /// </summary>
    public bool IsAllSaleout { get; set; }

    /// <summary>
    /// 批量沽清的菜品列表
    /// </summary>
    public List<BatchSaleoutDishModel> Dishes { get; set; } = [];

    /// <summary>
    /// 沽清周期模式时间跨度明细
    /// </summary>
    public List<SaleOutCycleModeTimespanVModel> TimespanConfigList { get; set; } = [];
}

/// <summary>
/// 取消沽清请求参数
/// </summary>
public class CancelSaleoutRequest
{
    /// <summary>
    /// 沽清Id列表
    /// </summary>
    public List<long> SaleoutIds { get; set; } = [];
}
