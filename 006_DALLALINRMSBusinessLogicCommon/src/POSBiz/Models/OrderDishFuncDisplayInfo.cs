namespace DALLALIN.RMS.BusinessLogicCommon.POSBiz.Models;

/// <summary>
/// 点菜页功能按钮的显示：文字与是否可用
/// </summary>
public class OrderDishFuncDisplayInfo
{
    /// <summary>
    /// 按钮文字
    /// </summary>
    public string Name { get; set; }

    /// <summary>
    /// 是否可用
    /// </summary>
    public bool Enabled { get; set; }
}
