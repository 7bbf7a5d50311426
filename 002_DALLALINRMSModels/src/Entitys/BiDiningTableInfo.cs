using SqlSugar;

namespace DALLALIN.RMS.Models.Entitys;

/// <summary>
/// Maps to table bi_dining_table. Unlike the other entities, the primary key is dining_table_id,
/// with no separate id column.
/// </summary>
[SugarTable("bi_dining_table")]
public class BiDiningTableInfo : Model
{

    /// <summary>
    ///Desc:桌台Id
    ///Default:0
    ///Nullable:False
    ///</summary>
    [SugarColumn(IsPrimaryKey = true, ColumnName = "dining_table_id")]
    public long DiningTableId { get; set; }

    /// <summary>
    ///Desc:楼层id
    ///Default:0
    ///Nullable:False
    ///</summary>
    [SugarColumn(ColumnName = "floor_id")]
    public long FloorId { get; set; }

    /// <summary>
    ///Desc:桌台编码
    ///Default:
    ///Nullable:False
    ///</summary>
    [SugarColumn(ColumnName = "table_serial")]
    public string TableSerial { get; set; }

    /// <summary>
    ///Desc:桌台名称编码
    ///Default:
    ///Nullable:False
    ///</summary>
    [SugarColumn(ColumnName = "table_name_serial")]
    public string TableNameSerial { get; set; }

    /// <summary>
    ///Desc:桌台名称
    ///Default:
    ///Nullable:False
    ///</summary>
    [SugarColumn(ColumnName = "table_name")]
    public string TableName { get; set; }

    /// <summary>
    ///Desc:所属组织id
    ///Default:0
    ///Nullable:False
    ///</summary>
    [SugarColumn(ColumnName = "org_id")]
    public long OrgId { get; set; }

    /// <summary>
    ///Desc:助记码
    ///Default:
    ///Nullable:False
    ///</summary>
    [SugarColumn(ColumnName = "memory_code")]
    public string MemoryCode { get; set; }

    /// <summary>
    ///Desc:桌台人数
    ///Default:0
    ///Nullable:False
    ///</summary>
    [SugarColumn(ColumnName = "table_people_num")]
    public int TablePeopleNum { get; set; }

    /// <summary>
    ///Desc:排序
    ///Default:0
    ///Nullable:False
    ///</summary>
    [SugarColumn(ColumnName = "sort_index")]
    public int SortIndex { get; set; }

    /// <summary>
    ///Desc:1:空闲2:占用3:已预订4:锁定5:用餐预约6:对单7:转菜
    ///Default:0
    ///Nullable:False
    ///</summary>
    [SugarColumn(ColumnName = "table_status")]
    public int TableStatus { get; set; }

    /// <summary>
    ///Desc:窗口座位
    ///Default:0
    ///Nullable:False
    ///</summary>
    [SugarColumn(ColumnName = "is_beside_the_window")]
    public int IsBesideTheWindow { get; set; }

    /// <summary>
    ///Desc:是否允许预订
    ///Default:0
    ///Nullable:False
    ///</summary>
    [SugarColumn(ColumnName = "is_allow_book")]
    public int IsAllowBook { get; set; }

    /// <summary>
    ///Desc:是否统计翻台
    ///Default:0
    ///Nullable:False
    ///</summary>
    [SugarColumn(ColumnName = "is_statistics_turn_table")]
    public int IsStatisticsTurnTable { get; set; }

    /// <summary>
    ///Desc:是否测试
    ///Default:0
    ///Nullable:False
    ///</summary>
    [SugarColumn(ColumnName = "is_test")]
    public int IsTest { get; set; }

    /// <summary>
    ///Desc:0:内部桌台 1:外卖打包桌台
    ///Default:0
    ///Nullable:False
    ///</summary>
    [SugarColumn(ColumnName = "category")]
    public int Category { get; set; }

    /// <summary>
    ///Desc:扫码点餐参数码id
    ///Default:0
    ///Nullable:False
    ///</summary>
    [SugarColumn(ColumnName = "qrcode_id")]
    public long QrcodeId { get; set; }

    /// <summary>
    ///Desc:二维码
    ///Default:
    ///Nullable:True
    ///</summary>
    [SugarColumn(ColumnName = "qrcode_base64")]
    public string QrcodeBase64 { get; set; }

    /// <summary>
    ///Desc:创建组织
    ///Default:0
    ///Nullable:False
    ///</summary>
    [SugarColumn(ColumnName = "created_org")]
    public long CreatedOrg { get; set; }

    /// <summary>
    ///Desc:创建者
    ///Default:0
    ///Nullable:False
    ///</summary>
    [SugarColumn(ColumnName = "created_by")]
    public long CreatedBy { get; set; }

    /// <summary>
    ///Desc:创建时间
    ///Default:1900-01-01 00:00:00
    ///Nullable:False
    ///</summary>
    [SugarColumn(ColumnName = "created_on")]
    public DateTime CreatedOn { get; set; }

    /// <summary>
    ///Desc:修改者
    ///Default:0
    ///Nullable:False
    ///</summary>
    [SugarColumn(ColumnName = "modified_by")]
    public long ModifiedBy { get; set; }

    /// <summary>
    ///Desc:修改时间
    ///Default:1900-01-01 00:00:00
    ///Nullable:False
    ///</summary>
    [SugarColumn(ColumnName = "modified_on")]
    public DateTime ModifiedOn { get; set; }

    /// <summary>
    ///Desc:状态码
    ///Default:0
    ///Nullable:False
    ///</summary>
    [SugarColumn(ColumnName = "status_code")]
    public int StatusCode { get; set; }

}
