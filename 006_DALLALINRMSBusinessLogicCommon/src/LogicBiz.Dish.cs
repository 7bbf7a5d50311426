/*
 * Builds the display tags for a dish row and the label for one part of a multi-part dish.
 */
using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic;

namespace DALLALIN.RMS.BusinessLogicCommon;

public static partial class LogicBiz
{
    /// <summary>
    /// 菜品行的标签：(显示文字, 颜色样式名)，依次为 退、赠、外带、临时菜、套餐、多拼、待称重
    /// </summary>
    public static List<Tuple<string, string>> GetDishFlags(OrderItemData item)
    {
        var flags = new List<Tuple<string, string>>();
        // A null item gets an empty list rather than an exception.
        if (item == null) return flags;
        if (item.IsReturn == 1) flags.Add(Tuple.Create("退", "return"));
        if (item.FreeType != 0) flags.Add(Tuple.Create("赠", "present"));
        if (item.IsTakeOut == 1) flags.Add(Tuple.Create("外带", "takeout"));
        if (item.IsTemp == 1) flags.Add(Tuple.Create("临", "temp"));
        // && binds tighter than ||, so a row counts as a package when it has the package flag, or
        // when it has children and a positive PackageId. When ChildItems is null, the comparison
        // is false.
        if (item.PackageFlag == OrderDishPackageFlag.Package || item.ChildItems?.Count > 0 && item.PackageId > 0) flags.Add(Tuple.Create("套", "package"));
        if (item.MultiFlag == OrderDishMultiFlag.Multi) flags.Add(Tuple.Create("拼", "spell"));
        if (item.ConfirmWeightStatus == OrderDishConfirmWeightType.WaitConfirm) flags.Add(Tuple.Create("待称重", "weigh"));
        return flags;
    }

    /// <summary>
    /// 多拼菜品的第几拼的名称（1 起），小于 1 时为空字符串
    /// </summary>
    public static string ConvertMultiDishPartName(int part)
    {
        // For example, 2 gives "第2拼", while 0 or a negative number gives an empty string.
        return part < 1 ? string.Empty : $"第{part}拼";
    }
}
