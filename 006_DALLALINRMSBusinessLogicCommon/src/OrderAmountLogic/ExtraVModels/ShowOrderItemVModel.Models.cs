using DALLALIN.RMS.BusinessLogicCommon.Enums;

namespace DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.ExtraVModels;

public partial class ShowOrderItemVModel
{
    /// <summary>
    /// 菜品键（同 Id：菜品组标识，没有时为条目标识），出品状态等操作按此找菜品
    /// </summary>
    public string PKey => Id;

    /// <summary>
    /// 主菜品条目Id
    /// </summary>
    public long ItemId => FirstOriginItem.Id;

    /// <summary>
    /// 数量（同 ItemNum）
    /// </summary>
    public decimal SaleQty => FirstOriginItem.ItemNum;

    /// <summary>
    /// 优惠分组标签：单品优惠以菜品组标识（没有时为条目标识）记为其 GroupTag
    /// </summary>
    public string GroupTag => string.IsNullOrEmpty(FirstOriginItem.GroupUniFlag) ? FirstOriginItem.Guid : FirstOriginItem.GroupUniFlag;

    /// <summary>
    /// 菜品组标识
    /// </summary>
    public string GroupUniFlag => FirstOriginItem.GroupUniFlag;

    /// <summary>
    /// 是否待称重
    /// </summary>
    public bool IsWeigh => FirstOriginItem.ConfirmWeightStatus == OrderDishConfirmWeightType.WaitConfirm;

    /// <summary>
    /// 下单终端Id
    /// </summary>
    public long TerminalId => FirstOriginItem.TerminalId;

    /// <summary>
    /// 最后经手人（菜品创建人）Id
    /// </summary>
    public long UpdatedBy => FirstOriginItem.CreatedBy;

    /// <summary>
    /// 是否打包（外带）
    /// </summary>
    public bool? IsPack => FirstOriginItem?.IsTakeOut == 1;

    /// <summary>
    /// 是否为打包盒行（餐盒本身，不是菜品）
    /// </summary>
    public bool IsEmptyPacking => FirstOriginItem.ItemType == OrderDishItemType.Lunchbox;
}
