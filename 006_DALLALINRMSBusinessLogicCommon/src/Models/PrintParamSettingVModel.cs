namespace DALLALIN.RMS.BusinessLogicCommon.Models;

/// <summary>
/// 打印参数设置（点餐终端基础数据中下发；终端用 PrintParamSettingHashCode 判断是否变化）。
/// </summary>
public class PrintParamSettingVModel
{
}
