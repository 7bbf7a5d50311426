using DALLALIN.RMS.Models.Enums.Booking;

namespace DALLALIN.RMS.Models.ViewModels.Booking;

/// <summary>
/// One search category and its table count. SearchTypeDesc has no setter and is recomputed from
/// SearchType on each read, so changing the enum's display names changes the output text.
/// TableClass is a separate free-text tag, not derived from SearchType.
/// </summary>
public class BookingTableSearchTypeViewModel
{
    /// <summary>
    /// 搜索类型;1:待确认;2:已确认;3:已抵达,4:超时,5:空闲桌,6:已用桌
    /// </summary>
    public BookingTableSearchType SearchType { get; set; }

    /// <summary>
    /// 搜索类型描述
    /// </summary>
    public string SearchTypeDesc { get => SearchType.GetDisplayName(); }

    /// <summary>
    /// 桌台数量
    /// </summary>
    public int TableCount { get; set; }

    /// <summary>
    /// 桌台分类，用来区分是哪个模块的
    /// pay:待支付
    /// finish:已完成
    /// cancel:已取消
    /// close:已关闭
    /// noshow:已爽约
    /// </summary>
    public string? TableClass { get; set; }
}

public class BookingAreaViewModel
{
    /// <summary>
    /// 区域Id
    /// </summary>
    public long AreaId { get; set; }

    /// <summary>
    /// 区域名称
    /// </summary>
    public string? AreaName { get; set; }
}

/// <summary>
/// Tables starts as an empty list, so an area with no tables serializes as [] rather than null.
/// </summary>
public class BookingAreaTablesViewModel
{
    /// <summary>
    /// 区域Id
    /// </summary>
    public long AreaId { get; set; }

    /// <summary>
    /// 区域名称
    /// </summary>
    public string? AreaName { get; set; }

    /// <summary>
    /// 桌台列表
    /// </summary>
    public List<BookingTableViewModel> Tables { get; set; } = [];
}

/// <summary>
/// Used as the per-table entries in BookingOrderStaffCommissionParamModel.BookingTableConfig.
/// </summary>
public class BookingTableItemViewModel
{
    /// <summary>
    /// 区域Id
    /// </summary>
    public long AreaId { get; set; }

    /// <summary>
    /// 区域名称
    /// </summary>
    public string? AreaName { get; set; }

    /// <summary>
    /// 桌台Id
    /// </summary>
    public long TableId { get; set; }

    /// <summary>
    /// 桌台名称
    /// </summary>
    public string? TableName { get; set; }

    /// <summary>
    /// 桌台可用人数
    /// </summary>
    public int TablePeopleNum { get; set; }
}
