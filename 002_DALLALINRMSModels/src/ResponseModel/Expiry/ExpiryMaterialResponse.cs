using DALLALIN.RMS.BusinessLogicCommon.Enums.Expiry;

namespace DALLALIN.RMS.Models.ResponseModel.Expiry;

/// <summary>
/// Expiry material with its rules. StatusCode is 0 when deleted but not approved, 1 when in use and
/// -1 when deleted. TimeStamp is the optimistic lock value and has to be sent back unchanged when
/// updating.
/// </summary>
public class ExpiryMaterialResponse
{
    /// <summary>
    /// 主键ID
    /// </summary>
    public long Id { get;set; }

    /// <summary>
    /// 机构
    /// </summary>
    public long OrgId { get; set; }

    /// <summary>
    /// 物料Id
    /// </summary>
    public long MaterialId { get; set; }
    
    /// <summary>
    /// 物料规则Id
    /// </summary>
    public long MaterialRuleId { get; set; }
    
    /// <summary>
    /// 物料名称
    /// </summary>
    public string MaterialName { get; set; }
    
    /// <summary>
    /// 助记码
    /// </summary>
    public string MnemonicCode { get; set; }

    /// <summary>
    /// 类型
    /// </summary>
    public long MaterialTypeId { get; set; }
    
    /// <summary>
    /// 创建来源 1-总部创建、2-门店创建
    /// </summary>
    public int CreatedSource { get; set; }

    /// <summary>
    /// 创建机构编码
    /// </summary>
    public long CreatedOrg { get; set; }

    /// <summary>
    /// 创建人ID
    /// </summary>
    public long CreatedBy { get; set; }

    /// <summary>
    /// 创建时间
    /// </summary>
    public DateTime CreatedOn { get; set; }

    /// <summary>
    /// 修改人ID
    /// </summary>
    public long ModifiedBy { get; set; }

    /// <summary>
    /// 修改时间
    /// </summary>
    public DateTime ModifiedOn { get; set; }

    /// <summary>
    /// 数据状态 0 删除未审核、1 在用、-1 删除
    /// </summary>
    public int StatusCode { get; set; }

    /// <summary>
    /// 乐观锁
    /// </summary>
    public DateTime TimeStamp { get; set; }
    
    /// <summary>
    /// 创建人
    /// </summary>
    public string CreatedName { get; set; }
    
    /// <summary>
    /// 修改人
    /// </summary>
    public string ModifiedName { get; set; }
    
    /// <summary>
    /// 物料类型名称
    /// </summary>
    public string MaterialTypeName { get; set; }

    /// <summary>
    /// 物料规则
    /// </summary>
    public List<MaterialRuleResponse> MaterialRules { get; set; }
}

/// <summary>
/// Shelf-life rule bound to a material. WarningTimeType uses 1 for minutes, 2 for hours and 3 for
/// days. IsCustomName is 1 for yes and 2 for no, not 0 and 1.
/// </summary>
public class MaterialRuleResponse
{
    /// <summary>
    /// 主键Id
    /// </summary>
    public long Id { get; set; }

    /// <summary>
    /// 组织Id
    /// </summary>
    public long OrgId { get; set; }

    /// <summary>
    /// 物料Id
    /// </summary>
    public long MaterialId { get; set; }

    /// <summary>
    /// 规则Id
    /// </summary>
    public long RuleId { get; set; }

    /// <summary>
    /// 规则名称
    /// </summary>
    public string RuleName { get; set; }

    /// <summary>
    /// 效期时长
    /// </summary>
    public int ExpiryTime { get; set; }

    /// <summary>
    /// 效期时间方式（小时1、天2、月3、年4）
    /// </summary>
    public int ExpiryTimeType { get; set; }

    /// <summary>
    /// 预警时长
    /// </summary>
    public int WarningTime { get; set; }

    /// <summary>
    /// 预警时间方式（分钟1、小时2、天3）
    /// </summary>
    public int WarningTimeType { get; set; }
    
    /// <summary>
    /// 是否自定义规则名称(1是2否)
    /// </summary>
    public int IsCustomName { get; set; }

    /// <summary>
    /// 自定义保质期
    /// </summary>
    public string CustomShelfLife { get; set; }

    /// <summary>
    /// 自定义过期时间
    /// </summary>
    public string CustomExpiryTime { get; set; }

    /// <summary>
    /// 打印记录
    /// </summary>
    public List<MaterialPrintRecord> Records { get; set; }
}

/// <summary>
/// Print history entry for a rule. Its time types are enums, whereas MaterialRuleResponse keeps
/// them as ints.
/// </summary>
public class MaterialPrintRecord
{
    /// <summary>
    /// 物料数量
    /// </summary>
    public int MaterialCount { get; set; }

    /// <summary>
    /// 效期时长
    /// </summary>
    public int ExpiryTime { get; set; }

    /// <summary>
    /// 效期时间方式（小时1、天2、月3、年4）
    /// </summary>
    public ExpiryTimeType ExpiryTimeType { get; set; }

    /// <summary>
    /// 预警时长
    /// </summary>
    public int WarningTime { get; set; }

    /// <summary>
    /// 预警时间方式（分钟1、小时2、天3）
    /// </summary>
    public WarningTimeType WarningTimeType { get; set; }

    /// <summary>
    /// 过期状态
    /// </summary>
    public int ExpiredStatus { get; set; }

    /// <summary>
    /// 打印时间
    /// </summary>
    public DateTime PrintTime { get; set; }
}
