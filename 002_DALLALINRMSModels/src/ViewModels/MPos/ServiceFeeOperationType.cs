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
    ChangeBeginTime = 6,
    新增服务费 = Create, // 同 Create
    废弃服务费 = Cancel, // 同 Cancel
    修改服务费原金额 = ChangeAmount, // 同 ChangeAmount
    更新计时服务费状态 = ChangeTimeStatus, // 同 ChangeTimeStatus
    更新计时服务费暂停时间 = SetStopDuration, // 同 SetStopDuration
    更新计时服务费开始时间 = ChangeBeginTime, // 同 ChangeBeginTime
}
