using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.ExtraVModels;
using DALLALIN.RMS.BusinessLogicCommon.BizJosnConfig;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic;

namespace DALLALIN.RMS.BusinessLogicCommon.POSBiz.Models;

/// <summary>
/// 点菜页功能按钮显示的判断依据
/// </summary>
public class OrderDishFuncDisplayContext
{
    /// <summary>
    /// 当前订单，未加载时为 null
    /// </summary>
    public ConsumptionLogic OrderLogic { get; set; }

    /// <summary>
    /// 选中的菜品
    /// </summary>
    public List<ShowOrderItemVModel> SelectedItems { get; set; } = new List<ShowOrderItemVModel>();

    /// <summary>
    /// 列表中的全部菜品
    /// </summary>
    public List<ShowOrderItemVModel> AllItems { get; set; } = new List<ShowOrderItemVModel>();

    /// <summary>
    /// 门店系统配置
    /// </summary>
    public ShopSystemConfigVModel OnlineConfig { get; set; }

    /// <summary>
    /// 加料做法区固定显示（快餐）：此时不用加料做法按钮
    /// </summary>
    public bool IsFixedCookingContainter { get; set; }

    /// <summary>
    /// 是否有可选的提成人（快餐）
    /// </summary>
    public bool HasCommissionStaff { get; set; }

    /// <summary>
    /// 订单是否已有服务费（正餐）
    /// </summary>
    public bool ExistsServiceFee { get; set; }

    /// <summary>
    /// 菜品（菜品Id）是否有多个规格
    /// </summary>
    public Func<long, bool> HasMultipleSpecsFunc { get; set; }
}
