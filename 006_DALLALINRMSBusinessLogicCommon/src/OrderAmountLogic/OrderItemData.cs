using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.BusinessLogicCommon.Models;

namespace DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic;

/// <summary>
/// 订单菜品数据（点菜、购物车与金额计算使用的菜品条目）
/// </summary>
public partial class OrderItemData
{
    /// <summary>
    /// Id
    /// </summary>
    public long Id { get; set; }

    /// <summary>
    /// 品牌Id
    /// </summary>
    public long BrandId { get; set; }

    /// <summary>
    /// 门店Id
    /// </summary>
    public long OrgId { get; set; }

    /// <summary>
    /// 门店编码
    /// </summary>
    public string ShopCode { get; set; }

    /// <summary>
    /// 门店名称
    /// </summary>
    public string ShopName { get; set; }

    /// <summary>
    /// 营业日期
    /// </summary>
    public DateTime BusinessDate { get; set; }

    /// <summary>
    /// 消费单Id
    /// </summary>
    public long ConsumptionId { get; set; }

    /// <summary>
    /// 订单Id
    /// </summary>
    public long OrderId { get; set; }

    /// <summary>
    /// 桌台Id
    /// </summary>
    public long TableId { get; set; }

    /// <summary>
    /// 桌台名称
    /// </summary>
    public string TableName { get; set; }

    /// <summary>
    /// 菜品Id
    /// </summary>
    public long ItemId { get; set; }

    /// <summary>
    /// 菜品编号
    /// </summary>
    public string ItemSerial { get; set; }

    /// <summary>
    /// 菜品名称
    /// </summary>
    public string ItemName { get; set; }

    /// <summary>
    /// 菜品别名
    /// </summary>
    public string ItemAlias { get; set; }

    /// <summary>
    /// 菜品类型
    /// </summary>
    public OrderDishItemType ItemType { get; set; }

    /// <summary>
    /// 菜品类别Id
    /// </summary>
    public long ItemTypeId { get; set; }

    /// <summary>
    /// 菜品类别名称
    /// </summary>
    public string ItemTypeName { get; set; }

    /// <summary>
    /// 菜品类别扩展（json）
    /// </summary>
    public string ItemTypeExtra { get; set; }

    /// <summary>
    /// 规格Id
    /// </summary>
    public long SpecId { get; set; }

    /// <summary>
    /// 规格名称
    /// </summary>
    public string SpecName { get; set; }

    /// <summary>
    /// 单位Id
    /// </summary>
    public long UnitId { get; set; }

    /// <summary>
    /// 单位名称
    /// </summary>
    public string UnitName { get; set; }

    /// <summary>
    /// 点菜单位Id
    /// </summary>
    public long OrderUnitId { get; set; }

    /// <summary>
    /// 点菜单位名称
    /// </summary>
    public string OrderUnitName { get; set; }

    /// <summary>
    /// 点菜单位数量
    /// </summary>
    public decimal OrderUnitNum { get; set; }

    /// <summary>
    /// 单位换算比例
    /// </summary>
    public decimal UnitWeightRate { get; set; }

    /// <summary>
    /// 是否双单位
    /// </summary>
    public bool UseDoubleUnit { get; set; }

    /// <summary>
    /// 重量
    /// </summary>
    public decimal Weight { get; set; }

    /// <summary>
    /// 确认重量状态
    /// </summary>
    public OrderDishConfirmWeightType ConfirmWeightStatus { get; set; }

    /// <summary>
    /// 数量
    /// </summary>
    public decimal ItemNum { get; set; }

    /// <summary>
    /// 份数
    /// </summary>
    public decimal Quantity { get; set; }

    /// <summary>
    /// 单价
    /// </summary>
    public decimal ItemPrice { get; set; }

    /// <summary>
    /// 原始单价
    /// </summary>
    public decimal OrItemPrice { get; set; }

    /// <summary>
    /// 金额
    /// </summary>
    public decimal ItemAmount { get; set; }

    /// <summary>
    /// 倍数
    /// </summary>
    public decimal MultipleNum { get; set; }

    /// <summary>
    /// 原单价
    /// </summary>
    public decimal ItemOriginPrice { get; set; }

    /// <summary>
    /// 原价金额
    /// </summary>
    public decimal ItemOriginAmount { get; set; }

    /// <summary>
    /// 实收金额
    /// </summary>
    public decimal ItemActualAmount { get; set; }

    /// <summary>
    /// 原价合计（含子项）
    /// </summary>
    public decimal TotalOriginAmount { get; set; }

    /// <summary>
    /// 实收合计（含子项）
    /// </summary>
    public decimal TotalActualAmount { get; set; }

    /// <summary>
    /// 菜品优惠（单品手动折扣与减免，已从实收中扣除）
    /// </summary>
    public decimal ItemPromoAmount { get; set; }

    /// <summary>
    /// 折扣
    /// </summary>
    public decimal Discount { get; set; }

    /// <summary>
    /// 税率
    /// </summary>
    public decimal TaxRate { get; set; }

    /// <summary>
    /// 预估成本
    /// </summary>
    public decimal EstimatedCosts { get; set; }

    /// <summary>
    /// 赠送类型
    /// </summary>
    public int FreeType { get; set; }

    /// <summary>
    /// 菜品属性
    /// </summary>
    public OrderDishProperty DishProperty { get; set; }

    /// <summary>
    /// 是否打包（1是）
    /// </summary>
    public int IsTakeOut { get; set; }

    /// <summary>
    /// 是否临时菜（1是）
    /// </summary>
    public int IsTemp { get; set; }

    /// <summary>
    /// 是否退菜（1是）
    /// </summary>
    public int IsReturn { get; set; }

    /// <summary>
    /// 是否已送厨（1是）
    /// </summary>
    public int IsSendKitchen { get; set; }

    /// <summary>
    /// 收入科目Id
    /// </summary>
    public long IncomeSubjectId { get; set; }

    /// <summary>
    /// 收入科目名称
    /// </summary>
    public string IncomeSubjectName { get; set; }

    /// <summary>
    /// 出品部门Id
    /// </summary>
    public long DepartmentId { get; set; }

    /// <summary>
    /// 出品部门名称
    /// </summary>
    public string DepartmentName { get; set; }

    /// <summary>
    /// 父项Id
    /// </summary>
    public long ParentItemId { get; set; }

    /// <summary>
    /// 分组唯一标识
    /// </summary>
    public string GroupUniFlag { get; set; }

    /// <summary>
    /// 主子项唯一标识
    /// </summary>
    public string PrincipalChildUniFlag { get; set; }

    /// <summary>
    /// 分组数量
    /// </summary>
    public int GroupQty { get; set; }

    /// <summary>
    /// 套餐标记
    /// </summary>
    public OrderDishPackageFlag PackageFlag { get; set; }

    /// <summary>
    /// 套餐类型
    /// </summary>
    public OrderDishPackageType PackageType { get; set; }

    /// <summary>
    /// 套餐Id
    /// </summary>
    public long PackageId { get; set; }

    /// <summary>
    /// 套餐名称
    /// </summary>
    public string PackageName { get; set; }

    /// <summary>
    /// 套餐分组Id
    /// </summary>
    public long PackageGroupId { get; set; }

    /// <summary>
    /// 套餐分组名称
    /// </summary>
    public string PackageGroupName { get; set; }

    /// <summary>
    /// 套餐替换Id
    /// </summary>
    public long PackageReplaceId { get; set; }

    /// <summary>
    /// 套餐加价
    /// </summary>
    public decimal PackageAddPrice { get; set; }

    /// <summary>
    /// 套餐固定数量
    /// </summary>
    public decimal PackgeFixedNum { get; set; }

    /// <summary>
    /// 配菜标记
    /// </summary>
    public OrderDishCohereFlag CohereFlag { get; set; }

    /// <summary>
    /// 多份标记
    /// </summary>
    public OrderDishMultiFlag MultiFlag { get; set; }

    /// <summary>
    /// 多份名称
    /// </summary>
    public string MultiName { get; set; }

    /// <summary>
    /// 多份部位
    /// </summary>
    public string MultiPart { get; set; }

    /// <summary>
    /// 自助餐标记
    /// </summary>
    public OrderDishBuffetFlag BuffetFlag { get; set; }

    /// <summary>
    /// 备注
    /// </summary>
    public string Remark { get; set; }

    /// <summary>
    /// 备注列表
    /// </summary>
    public List<string> RemakList { get; set; }

    /// <summary>
    /// 做法全部显示文本
    /// </summary>
    public string RequestsAllDisplay { get; set; }

    /// <summary>
    /// 做法汇总显示文本
    /// </summary>
    public string RequestsGoSummaryDisplay { get; set; }

    /// <summary>
    /// 做法加价显示文本
    /// </summary>
    public string RequestsAmountDisplay { get; set; }

    /// <summary>
    /// 子项
    /// </summary>
    public List<OrderItemData> ChildItems { get; set; } = new List<OrderItemData>();

    /// <summary>
    /// 做法
    /// </summary>
    public List<OrderItemData> CookItems { get; set; } = new List<OrderItemData>();

    /// <summary>
    /// 加料
    /// </summary>
    public List<OrderItemData> FeedItems { get; set; } = new List<OrderItemData>();

    /// <summary>
    /// 餐盒
    /// </summary>
    public List<OrderItemData> BoxItems { get; set; } = new List<OrderItemData>();

    /// <summary>
    /// 套餐子菜（子项中套餐标记为子菜的）
    /// </summary>
    [Newtonsoft.Json.JsonIgnore]
    public List<OrderItemData> PackageChildItems => (ChildItems ?? new List<OrderItemData>()).Where(t => t.PackageFlag == OrderDishPackageFlag.PackageItem).ToList();

    /// <summary>
    /// 一品多吃子菜（子项中多吃标记为子菜的）
    /// </summary>
    [Newtonsoft.Json.JsonIgnore]
    public List<OrderItemData> MutilChildItems => (ChildItems ?? new List<OrderItemData>()).Where(t => t.MultiFlag == OrderDishMultiFlag.MultiItem).ToList();

    /// <summary>
    /// 菜品扩展配置（dish_extra 列的 json）
    /// </summary>
    public string DishExtra { get; set; }

    /// <summary>
    /// 菜品扩展配置（由 DishExtra 解析，从不为 null；修改后用 RefreshDishConfig 写回）
    /// </summary>
    [Newtonsoft.Json.JsonIgnore]
    public OrderDishExtraConfig DishConfig => _dishConfig ??= (string.IsNullOrWhiteSpace(DishExtra) ? null : Parse<OrderDishExtraConfig>(DishExtra)) ?? new OrderDishExtraConfig();

    private OrderDishExtraConfig _dishConfig;

    /// <summary>
    /// 更新菜品扩展配置（写回 DishExtra）
    /// </summary>
    public void RefreshDishConfig(OrderDishExtraConfig config)
    {
        _dishConfig = config;
        DishExtra = config == null ? null : Newtonsoft.Json.JsonConvert.SerializeObject(config);
    }

    /// <summary>
    /// 是否在购物车中
    /// </summary>
    public bool IsShopCart { get; set; }

    /// <summary>
    /// 是否已移除
    /// </summary>
    public bool IsRemoved { get; set; }

    /// <summary>
    /// 是否基础菜品条目
    /// </summary>
    public bool IsBaseOrderItem { get; set; }

    /// <summary>
    /// 是否手动改过套餐价
    /// </summary>
    public bool IsManualUpdateDishPrice { get; set; }

    /// <summary>
    /// 是否手动选择过做法价格
    /// </summary>
    public bool IsManulSelectedRequestPrices { get; set; }

    /// <summary>
    /// 做法Id（做法、加料条目）
    /// </summary>
    public long RequestId { get; set; }

    /// <summary>
    /// 做法加价方式
    /// </summary>
    public int RequestPriceType { get; set; }

    /// <summary>
    /// 出品方案Id
    /// </summary>
    public long TicketOutId { get; set; }

    /// <summary>
    /// 条目唯一标识
    /// </summary>
    public string Guid { get; set; }

    /// <summary>
    /// 条目唯一键
    /// </summary>
    public string UniqueKey { get; set; }

    /// <summary>
    /// 订单明细Id
    /// </summary>
    public long OrderDetailID { get; set; }

    /// <summary>
    /// terminal_name
    /// </summary>
    public string TerminalName { get; set; }

    /// <summary>
    /// created_name
    /// </summary>
    public string CreatedName { get; set; }

    /// <summary>
    /// 营销员（提成员工）Id
    /// </summary>
    public long WaiterId { get; set; }

    /// <summary>
    /// 营销员（提成员工）
    /// </summary>
    public string WaiterName { get; set; }
}
