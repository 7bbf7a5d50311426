namespace DALLALIN.RMS.Models.ViewModels.MPos;
/// <summary>
/// 修改服务费操作类型
/// </summary>
public enum ServiceFeeOperationType
{
    /// <summary>
    /// 新增操作
    /// </summary>
    Create = 1,
    /// <summary>
    /// 取消操作
    /// </summary>
    Cancel = 2,
    /// <summary>
    /// 修改金额
    /// </summary>
    ChangeAmount = 3,
    /// <summary>
    /// 修改计时状态
    /// </summary>
    ChangeTimeStatus = 4,
    /// <summary>
    /// 设置停车时长
    /// </summary>
    SetStopDuration = 5,
    /// <summary>
    /// 修改起始时间
    /// </summary>
    ChangeBeginTime = 6
}
