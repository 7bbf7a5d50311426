namespace DALLALIN.RMS.Models.Entitys;

/// <summary>
/// 账单标记说明
/// </summary>
public sealed class OrderExceptionFlagDes
{
    public const string TC = "TC";
    public const string ZC = "ZC";
    public const string ZK = "ZK";
    public const string GJ = "GJ";
    public const string MCW = "MCW";

    /// <summary>
    /// 是否有转台
    /// </summary>
    /// <param name="flag"></param>
    /// <returns></returns>
    public static bool ExistsTC(string? flag)
    {
        // The match is a plain substring search, so the flag can hold several codes together in
        // one string. A null flag gives false.
        return flag?.Contains(TC) ?? false;
    }

    /// <summary>
    /// 是否有转菜
    /// </summary>
    /// <param name="flag"></param>
    /// <returns></returns>
    public static bool ExistsZC(string? flag)
    {
        // This matches ZC anywhere in the flag text. IsHasFreeDish depends on this check.
        return flag?.Contains(ZC)??false;
    }

    /// <summary>
    /// 是否有折扣菜
    /// </summary>
    /// <param name="flag"></param>
    /// <returns></returns>
    public static bool ExistsZK(string? flag)
    {
        return flag?.Contains(ZK) ?? false;
    }

    /// <summary>
    /// 是否有挂菜
    /// </summary>
    /// <param name="flag"></param>
    /// <returns></returns>
    public static bool ExistsGJ(string? flag)
    {
        return flag?.Contains(GJ) ?? false;
    }

    /// <summary>
    /// 是否有沽清菜
    /// </summary>
    /// <param name="flag"></param>
    /// <returns></returns>
    public static bool ExistsMCW(string? flag)
    {
        // The search is ordinal and case-sensitive, so MCW must appear in upper case to match.
        return flag?.Contains(MCW) ?? false;
    }
}
