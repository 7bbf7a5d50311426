namespace DALLALIN.RMS.WinService.Cores.Attributes;

/// <summary>
/// 忽略交接班检查
/// </summary>
[AttributeUsage(AttributeTargets.Method, AllowMultiple = false, Inherited = false)]
public class SkipHandoverAttribute : Attribute
{
}
