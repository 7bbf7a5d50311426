using DALLALIN.RMS.BusinessLogicCommon.Enums;

namespace DALLALIN.RMS.BusinessLogicCommon.BizJosnConfig.Saleout;

/// <summary>
/// 菜品/做法沽清设置
/// </summary>
public partial class SaleOutVModel
{
    /// <summary>
    /// 沽清记录Id
    /// </summary>
    public long Id { get; set; }

    /// <summary>
    /// 菜品Id
    /// </summary>
    public long DishId { get; set; }

    /// <summary>
    /// 菜品名称
    /// </summary>
    public string DishName { get; set; }

    /// <summary>
    /// 规格Id
    /// </summary>
    public long SpecId { get; set; }

    /// <summary>
    /// 规格名称
    /// </summary>
    public string SpecName { get; set; }

    /// <summary>
    /// 沽清对象类型（菜品或做法）
    /// </summary>
    public DishSaleOutItemType ItemType { get; set; }

    /// <summary>
    /// 做法Id
    /// </summary>
    public long RequestId { get; set; }

    /// <summary>
    /// 做法名称
    /// </summary>
    public string RequestName { get; set; }

    /// <summary>
    /// 做法类型Id
    /// </summary>
    public long RequestTypeId { get; set; }

    /// <summary>
    /// 做法类型名称
    /// </summary>
    public string RequestTypeName { get; set; }

    /// <summary>
    /// 沽清方式
    /// </summary>
    public DishSaleOutType SaleOutType { get; set; }

    /// <summary>
    /// 周期方式
    /// </summary>
    public DishSaleoutCycleMode CycleMode { get; set; }

    /// <summary>
    /// 每周期可售数量
    /// </summary>
    public decimal CycleSaleNum { get; set; }

    /// <summary>
    /// 本周期已售数量
    /// </summary>
    public decimal TodaySaleNum { get; set; }

    /// <summary>
    /// 可售总数量
    /// </summary>
    public decimal TotalSaleNum { get; set; }

    /// <summary>
    /// 餐段周期配置
    /// </summary>
    public List<SaleOutCycleModeTimespanVModel> SaleoutCycleModeTimespanConfig { get; set; } = new List<SaleOutCycleModeTimespanVModel>();

    /// <summary>
    /// 修改时间
    /// </summary>
    public DateTime ModifiedOn { get; set; }
}
