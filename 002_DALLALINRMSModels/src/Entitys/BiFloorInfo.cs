using SqlSugar;
namespace DALLALIN.RMS.Models.Entitys;

/// <summary>
/// 楼层明细
///</summary>
[SugarTable("bi_floor")]
public class BiFloorInfo : Model
{
    /// <summary>
    /// 楼层ID
    ///</summary>
    [SugarColumn(IsPrimaryKey = true, ColumnName = "floor_id")]
    public long FloorId { get; set; }
    /// <summary>
    /// 序号
    ///</summary>
    [SugarColumn(ColumnName = "serial_number")]
    public string SerialNumber { get; set; }
    /// <summary>
    /// 楼层名称
    ///</summary>
    [SugarColumn(ColumnName = "floor_name")]
    public string FloorName { get; set; }
    /// <summary>
    /// 楼层人数
    ///</summary>
    [SugarColumn(ColumnName = "floor_people_num")]
    public int FloorPeopleNum { get; set; }
    /// <summary>
    /// 外卖就餐方式
    ///</summary>
    [SugarColumn(ColumnName = "wct_order_mode")]
    public int WctOrderMode { get; set; }
    /// <summary>
    /// 菜价模式
    ///</summary>
    [SugarColumn(ColumnName = "dish_price_type")]
    public int DishPriceType { get; set; }
    /// <summary>
    /// 组织Id
    ///</summary>
    [SugarColumn(ColumnName = "org_id")]
    public long OrgId { get; set; }
    /// <summary>
    /// 排序码
    ///</summary>
    [SugarColumn(ColumnName = "sort_index")]
    public int SortIndex { get; set; }
    /// <summary>
    /// 创建机构
    ///</summary>
    [SugarColumn(ColumnName = "created_org")]
    public long CreatedOrg { get; set; }
    /// <summary>
    /// 创建人
    ///</summary>
    [SugarColumn(ColumnName = "created_by")]
    public long CreatedBy { get; set; }
    /// <summary>
    /// 创建时间
    ///</summary>
    [SugarColumn(ColumnName = "created_on")]
    public DateTime CreatedOn { get; set; }
    /// <summary>
    /// 修改人
    ///</summary>
    [SugarColumn(ColumnName = "modified_by")]
    public long ModifiedBy { get; set; }
    /// <summary>
    /// 修改时间
    ///</summary>
    [SugarColumn(ColumnName = "modified_on")]
    public DateTime ModifiedOn { get; set; }
    /// <summary>
    /// 状态码
    ///</summary>
    [SugarColumn(ColumnName = "status_code")]
    public int StatusCode { get; set; }
}
