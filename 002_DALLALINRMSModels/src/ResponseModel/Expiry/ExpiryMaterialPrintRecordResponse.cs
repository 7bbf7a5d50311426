namespace DALLALIN.RMS.Models.ResponseModel.Expiry;

/// <summary>
/// Print record row prepared for display or export. Every field is preformatted text, times and
/// statuses included.
/// </summary>
public class ExpiryMaterialPrintRecordResponse
{
    /// <summary>
    /// 行数
    /// </summary>
    public string RowNum { get; set; }

    /// <summary>
    /// 编号
    /// </summary>
    public string PrintNo { get; set; }

    /// <summary>
    /// 物料名称
    /// </summary>
    public string MaterialName { get; set; }
    
    /// <summary>
    /// 规则名称
    /// </summary>
    public string RuleName { get; set; }
    
    /// <summary>
    /// 物料类型名称
    /// </summary>
    public string MaterialTypeName { get; set; }

    /// <summary>
    /// 打印时间
    /// </summary>
    public string PrintTime { get; set; }

    /// <summary>
    /// 过期时间
    /// </summary>
    public string ExpirationTimeStr { get; set; }

    /// <summary>
    /// 过期状态
    /// </summary>
    public string ExpiredStatus { get; set; }

    /// <summary>
    /// 处理方式
    /// </summary>
    public string HandlingMethod { get; set; }

    /// <summary>
    /// 处理时间
    /// </summary>
    public string HandlingTime { get; set; }

    /// <summary>
    /// 打印人员
    /// </summary>
    public string PrintName { get; set; }

    /// <summary>
    /// 保质期
    /// </summary>
    public string ShelfLife { get; set; }
}
