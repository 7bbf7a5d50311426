namespace DALLALIN.RMS.BusinessLogicCommon;

/// <summary>
/// 标记比较对象内容时忽略的属性（如合计、展示用的属性）
/// </summary>
[AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = false)]
public class CompareIgnoreAttribute : Attribute
{
}
