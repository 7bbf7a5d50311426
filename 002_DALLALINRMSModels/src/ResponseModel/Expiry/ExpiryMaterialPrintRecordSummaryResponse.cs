using DALLALIN.RMS.BusinessLogicCommon.Enums.Expiry;

namespace DALLALIN.RMS.Models.ResponseModel.Expiry;

/// <summary>
/// Per material and rule summary of printed labels. The rate fields are preformatted strings, not
/// numbers.
/// </summary>
public class ExpiryMaterialPrintRecordSummaryResponse
{
    /// <summary>
    /// 行数
    /// </summary>
    public string RowNum { get; set; }
    
    /// <summary>
    /// 物料Id
    /// </summary>
    public long MaterialId { get; set; }

    /// <summary>
    /// 物料名称
    /// </summary>
    public string MaterialName { get; set; }
    
    /// <summary>
    /// 规则Id
    /// </summary>
    public long RuleId { get; set; }

    /// <summary>
    /// 规则名称
    /// </summary>
    public string RuleName { get; set; }
    
    /// <summary>
    /// 类型Id
    /// </summary>
    public long MaterialTypeId { get; set; }
    
    /// <summary>
    /// 打印次数
    /// </summary>
    public int PrintCount { get; set; }

    /// <summary>
    /// 未过期次数
    /// </summary>
    public int NoExpiredCount { get; set; }

    /// <summary>
    /// 已过期次数
    /// </summary>
    public int ExpiredCount { get; set; }

    /// <summary>
    /// 物料类型名称
    /// </summary>
    public string MaterialTypeName { get; set; }

    /// <summary>
    /// 效期时长
    /// </summary>
    public int ExpiryTime { get; set; }

    /// <summary>
    /// 效期时间方式（小时1、天2、月3、年4）
    /// </summary>
    public ExpiryTimeType ExpiryTimeType { get; set; }

    /// <summary>
    /// 用完次数
    /// </summary>
    public int UseupCount { get; set; }

    /// <summary>
    /// 已过保质期未废弃
    /// </summary>
    public int ExpiredNoInvalidCount { get; set; }

    /// <summary>
    /// 废弃次数
    /// </summary>
    public int InvalidCount { get; set; }

    /// <summary>
    /// 已过保质期未废弃占比
    /// </summary>
    public string ExpiredNoInvalidRate { get; set; }
    
    /// <summary>
    /// 用后比
    /// </summary>
    public string UseupRate { get; set; }

    /// <summary>
    /// 废弃比
    /// </summary>
    public string InvalidRate { get; set; }

    /// <summary>
    /// 保质期
    /// </summary>
    public string ShelfLife { get; set; }
}
