namespace DALLALIN.RMS.BusinessLogicCommon.Enums;

/// <summary>
/// 枚举成员的显示属性
/// </summary>
[AttributeUsage(AttributeTargets.Field)]
public class ProperyAttribute : Attribute
{
    /// <summary>
    /// 显示方式
    /// </summary>
    public int DisplayType { get; set; }
}
