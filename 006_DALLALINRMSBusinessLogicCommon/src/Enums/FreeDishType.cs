namespace DALLALIN.RMS.BusinessLogicCommon.Enums;

/// <summary>
/// 菜品赠送类型（菜品 free_type，OrderItemData.FreeType 为 int，故为常量）：0 未赠送，非 0 为赠送
/// </summary>
public static class FreeDishType
{
    /// <summary>
    /// 未赠送
    /// </summary>
    public const int NoFree = 0;

    /// <summary>
    /// 赠送（普通赠菜）
    /// </summary>
    public const int Normal = 1;

    /// <summary>
    /// 赠送待授权（点菜时选择赠送、尚未通过赠菜权限校验）
    /// </summary>
    public const int Pending = 2;

    /// <summary>
    /// 服务赠送（随服务附赠，不能退菜）
    /// </summary>
    public const int LastService = 3;
}
