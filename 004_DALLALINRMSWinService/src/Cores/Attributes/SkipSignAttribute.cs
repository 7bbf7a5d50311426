namespace DALLALIN.RMS.WinService.Cores.Attributes;

/// <summary>
/// 忽略签名验证
/// </summary>
public class SkipSignAttribute : Attribute
{
}
