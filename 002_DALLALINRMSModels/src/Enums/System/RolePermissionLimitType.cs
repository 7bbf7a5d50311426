namespace DALLALIN.RMS.Models.Enums.System;

/// <summary>
/// 有额度限制的职员权限
/// </summary>
public enum RolePermissionLimitType
{
    /// <summary>
    /// 权限限制:折扣额度
    /// </summary>
    Discount = 1,
    /// <summary>
    /// 权限限制:赠送额度
    /// </summary>
    Present = 2,
    /// <summary>
    /// 权限限制:退菜额度
    /// </summary>
    Return = 3,
    /// <summary>
    /// 权限限制:改价额度
    /// </summary>
    Cut = 4,
    /// <summary>
    /// 权限限制:免单额度
    /// </summary>
    FreeOrder = 5,
    /// <summary>
    /// 手动抹分
    /// </summary>
    ManualRoundOff = 6
}
