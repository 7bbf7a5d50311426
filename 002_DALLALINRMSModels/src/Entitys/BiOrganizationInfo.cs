using SqlSugar;
namespace DALLALIN.RMS.Models.Entitys;

/// <summary>
/// 组织机构
///</summary>
[SugarTable("bi_organization")]
public class BiOrganizationInfo : Model
{
    /// <summary>
    /// 组织ID
    ///</summary>
    [SugarColumn(IsPrimaryKey = true, ColumnName = "organization_id")]
    public long OrganizationId { get; set; }
    /// <summary>
    /// 组织编号
    ///</summary>
    [SugarColumn(ColumnName = "organization_serial")]
    public string OrganizationSerial { get; set; }
    /// <summary>
    /// 组织名称
    ///</summary>
    [SugarColumn(ColumnName = "organization_name")]
    public string OrganizationName { get; set; }
    /// <summary>
    /// 组织简称
    ///</summary>
    [SugarColumn(ColumnName = "organization_short_name")]
    public string OrganizationShortName { get; set; }
    /// <summary>
    /// （自动）
    ///</summary>
    [SugarColumn(ColumnName = "mnemonic_code")]
    public string MnemonicCode { get; set; }
    /// <summary>
    /// 门店简码
    ///</summary>
    [SugarColumn(ColumnName = "shop_code")]
    public string ShopCode { get; set; }
    /// <summary>
    /// 品牌ID
    ///</summary>
    [SugarColumn(ColumnName = "brand_id")]
    public long BrandId { get; set; }
    /// <summary>
    /// 配送中心组织ID
    ///</summary>
    [SugarColumn(ColumnName = "distribution_center_id")]
    public long DistributionCenterId { get; set; }
    /// <summary>
    /// 机构类型
    ///</summary>
    [SugarColumn(ColumnName = "organization_type")]
    public int OrganizationType { get; set; }
    /// <summary>
    /// 是否启用
    ///</summary>
    [SugarColumn(ColumnName = "is_enable")]
    public int IsEnable { get; set; }
    /// <summary>
    /// （自动）
    ///</summary>
    [SugarColumn(ColumnName = "parent_id")]
    public long ParentId { get; set; }
    /// <summary>
    /// （自动）
    ///</summary>
    [SugarColumn(ColumnName = "level_id")]
    public int LevelId { get; set; }
    /// <summary>
    /// 联系人
    ///</summary>
    [SugarColumn(ColumnName = "linkman")]
    public string Linkman { get; set; }
    /// <summary>
    /// 手机
    ///</summary>
    [SugarColumn(ColumnName = "mobile")]
    public string Mobile { get; set; }
    /// <summary>
    /// 地址
    ///</summary>
    [SugarColumn(ColumnName = "address")]
    public string Address { get; set; }
    /// <summary>
    /// (0:否 1:是)
    ///</summary>
    [SugarColumn(ColumnName = "is_register")]
    public int IsRegister { get; set; }
    /// <summary>
    /// 注册时间
    ///</summary>
    [SugarColumn(ColumnName = "registered_time")]
    public DateTime RegisteredTime { get; set; }
    /// <summary>
    /// Mac地址
    ///</summary>
    [SugarColumn(ColumnName = "rms_service_mac")]
    public string RmsServiceMac { get; set; }
    /// <summary>
    /// (设备号)
    ///</summary>
    [SugarColumn(ColumnName = "rms_service_terminal_id")]
    public long RmsServiceTerminalId { get; set; }
    /// <summary>
    /// 地图定位经度
    ///</summary>
    [SugarColumn(ColumnName = "longitude")]
    public decimal Longitude { get; set; }
    /// <summary>
    /// 地图定位纬度
    ///</summary>
    [SugarColumn(ColumnName = "latitude")]
    public decimal Latitude { get; set; }
    /// <summary>
    /// 机构功能
    ///</summary>
    [SugarColumn(ColumnName = "function")]
    public string Function { get; set; }
    /// <summary>
    /// 创建机构
    ///</summary>
    [SugarColumn(ColumnName = "created_org")]
    public long CreatedOrg { get; set; }
    /// <summary>
    /// 创建人员
    ///</summary>
    [SugarColumn(ColumnName = "created_by")]
    public long CreatedBy { get; set; }
    /// <summary>
    /// 创建时间
    ///</summary>
    [SugarColumn(ColumnName = "created_on")]
    public DateTime CreatedOn { get; set; }
    /// <summary>
    /// 修改人员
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
