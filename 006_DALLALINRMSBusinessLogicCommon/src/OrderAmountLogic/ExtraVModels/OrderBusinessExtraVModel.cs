namespace DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.ExtraVModels;

/// <summary>
/// 订单业务扩展信息（订单 BusinessExtra 列的 json）
/// </summary>
public class OrderBusinessExtraVModel
{
    /// <summary>
    /// 是否已检查过必点菜
    /// </summary>
    public bool HasCheckMustDish { get; set; }

    /// <summary>
    /// 快餐是否修改过人数
    /// </summary>
    public bool SnackChangedPeopleNum { get; set; }
}
