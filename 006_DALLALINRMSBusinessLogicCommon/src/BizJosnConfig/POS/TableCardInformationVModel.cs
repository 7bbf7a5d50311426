namespace DALLALIN.RMS.BusinessLogicCommon.BizJosnConfig.POS;

/// <summary>
/// 可拖拽排序的功能项配置（按钮、导航栏、桌台卡信息等的显示与顺序）
/// </summary>
public class TableCardInformationVModel
{
    /// <summary>
    /// 功能项
    /// </summary>
    public List<DragDropItemVModel> DragDropItems { get; set; } = new List<DragDropItemVModel>();
}
