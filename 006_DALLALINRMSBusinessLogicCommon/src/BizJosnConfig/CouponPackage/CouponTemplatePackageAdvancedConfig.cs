namespace DALLALIN.RMS.BusinessLogicCommon.BizJosnConfig.CouponPackage;

/// <summary>
/// 券包高级配置
/// <para>Read from the package JSON; no part of the program reads a member of it yet.</para>
/// </summary>
public class CouponTemplatePackageAdvancedConfig
{
}
