/*
 * Names task processing states, from unprocessed at 1 through processing and success to failed at
 * 4.
 */
using System.ComponentModel;

namespace DALLALIN.RMS.Models.Enums.ThirdPlatform;
/// <summary>
/// 任务状态
/// </summary>
public enum ThirdTakeoutOrderTaskStatus
{
    [Description("未处理")]
    UnProcessed = 1,
    [Description("处理中")]
    Processing,
    [Description("处理成功")]
    Success,
    [Description("处理失败")]
    Failed
}
