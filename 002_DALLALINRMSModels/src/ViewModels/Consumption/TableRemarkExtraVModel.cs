namespace DALLALIN.RMS.Models.ViewModels.Consumption;

/// <summary>
/// 桌台备注扩展信息（订单 TableRemarkExtra 列的 json 数组的一项；自定义备注的 Id 为 0）
/// </summary>
public class TableRemarkExtraVModel
{
    /// <summary>
    /// 备注（原因）Id，自定义备注为 0
    /// </summary>
    public long Id { get; set; }

    /// <summary>
    /// 备注内容
    /// </summary>
    public string Name { get; set; }
}
