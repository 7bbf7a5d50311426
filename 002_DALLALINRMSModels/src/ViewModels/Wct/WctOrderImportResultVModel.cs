using DALLALIN.RMS.Models.Enums.Wct;

namespace DALLALIN.RMS.Models.ViewModels.Wct;

/// <summary>
/// 导入统计结果
/// </summary>
public class WctOrderImportResultVModel
{
    /// <summary>
    /// 导入状态
    /// </summary>
    public WctOrderImportStatus Status { get; set; }

    /// <summary>
    /// 导入失败说明  
    /// </summary>
    public string ErrMsg { get; set; }

    /// <summary>
    /// 导入日志  
    /// </summary>
    public long ImportLogId { get; set; }

    /// <summary>
    /// 流水Id  
    /// </summary>
    public long ConsumptionId { get; set; }
}
