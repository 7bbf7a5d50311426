using DALLALIN.RMS.Models.Entitys;

namespace DALLALIN.RMS.BusinessLogicCommon.Models;

/// <summary>
/// 必点方案（开单时按方案加入的必点菜品所属的方案）
/// </summary>
public class MustOrderPlanVModel
{
    /// <summary>
    /// 必点方案
    /// </summary>
    public BmMustOrderPlanPublishedInfo MustOrderPlan { get; set; }
}
