namespace DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.ExtraVModels;

/// <summary>
/// 换桌信息（pos_order.change_table_extra 的 JSON）
/// </summary>
public class ChangeTableExtraVModel
{
    /// <summary>
    /// 换桌前的桌台名称
    /// </summary>
    public string OriTableName { get; set; }
}
