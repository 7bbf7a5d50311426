namespace DALLALIN.RMS.BusinessLogicCommon.BizJosnConfig;

/// <summary>
/// 菜品扩展配置
/// <para>Parsed from BiDishInfo.ExtraConfigJson; no part of the program reads a member of it yet.</para>
/// </summary>
public class DishConfigVModel
{
}
