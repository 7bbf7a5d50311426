using DALLALIN.RMS.BusinessLogicCommon.BizJosnConfig;
using DALLALIN.RMS.BusinessLogicCommon.Models;
using DALLALIN.RMS.BusinessLogicCommon.POSBiz.Models;
using DALLALIN.RMS.Models.Entitys;

namespace DALLALIN.RMS.WinService.Cores.ApiBiz;

/// <summary>
/// Sealed container for the ordering-tablet response shapes. The nested types are used through
/// qualified names such as EMenuResponses.GetBaseDataVModel.
/// </summary>
public sealed class EMenuResponses
{
    /// <summary>
    /// 请求 ApplyTempMemberCard
    /// </summary>
    public class ApplyTempMemberCardResponse
    {
        /// <summary>
        /// Settlement data sent as a string rather than a typed object, so the client has to
        /// deserialise it itself.
        /// </summary>
        public string SettleData { get; set; }

        /// <summary>
        /// Tells the client whether member pricing may be applied after the temporary card is
        /// issued.
        /// </summary>
        public bool CanUseMemberPreferential { get; set; }
    }

    /// <summary>
    /// Pairs the original request with its response, so a cached result can be matched to the
    /// parameters that produced it.
    /// </summary>
    public class GetBaseDataResponse
    {

        /// <summary>
        /// The exact request this response answered.
        /// </summary>
        public EMenuRequests.PadGetBaseDataRequest Request { get; set; }
        /// <summary>
        /// Holds the full base-data snapshot.
        /// </summary>
        public EMenuResponses.GetBaseDataVModel Response { get; set; }

    }
    /// <summary>
    /// Full base-data snapshot for a tablet. Every list is null unless the service fills it, so
    /// clients should check for null as well as for empty.
    /// </summary>
    public class GetBaseDataVModel
    {
        /// <summary>
        /// 系统配置
        /// </summary>
        public List<SystemConfigInfo> SystemConfigs { get; set; }

        /// <summary>
        /// 茶位费
        /// </summary>
        public List<BaseDataViewModels.TeaFeeInfoView> TeaFees { get; set; }

        /// <summary>
        /// 员工列表
        /// </summary>
        public List<BaseDataViewModels.StaffInfoView> Staffs { get; set; }

        /// <summary>
        /// 打印参数设置
        /// </summary>
        public PrintParamSettingVModel PrintParamSetting { get; set; }

        /// <summary>
        /// 口味要求
        /// </summary>
        public List<BaseDataViewModels.RequestInfoView> Cookings { get; set; }
        /// <summary>
        /// 餐桌列表
        /// </summary>
        public List<BaseDataViewModels.DiningTableInfoView> Tables { get; set; }

        /// <summary>
        /// 获取菜品列表
        /// </summary>
        public List<BaseDataViewModels.DishInfoView> Dishes { get; set; }
        /// <summary>
        /// 获取菜类列表
        /// </summary>
        public List<BaseDataViewModels.DishTypeInfoView> DishTypes { get; set; }
        /// <summary>
        /// 获取规格列表
        /// </summary>
        public List<BaseDataViewModels.DishPortionsInfoView> Units { get; set; }

        /// <summary>
        /// 获取菜规格映射列表
        /// </summary>
        public List<BaseDataViewModels.DishPortionsMappingInfoView> DishPortionsMappings { get; set; }
        /// <summary>
        /// 获取原因列表
        /// </summary>
        public List<BaseDataViewModels.ReasonInfoView> Reasons { get; set; }

        /// <summary>
        /// 操作员部门数据集合
        /// </summary>
        public List<BaseDataViewModels.BiDepartmentArchivesInfoView> DepartmentArchives { get; set; }

        /// <summary>
        /// 配置项集合对象
        /// </summary>
        public BaseDataViewModels.BizConfigs ConfigDatas { get; set; }
        /// <summary>
        /// 营业时间段列表
        /// </summary>
        public List<BaseDataViewModels.BusinessTimespanInfoView> BusinessTimespans { get; set; }

        /// <summary>
        /// 节假日列表
        /// </summary>
        public List<BaseDataViewModels.HolidaysSettingInfoView> Holidays { get; set; }

        /// <summary>
        /// 餐台类型列表
        /// </summary>
        public List<BaseDataViewModels.DiningTableTypeInfoView> TableTypes { get; set; }

        /// <summary>
        /// 付款方式列表
        /// </summary>
        public List<BaseDataViewModels.PaymentPatternInfoView> PaymentTypes { get; set; }
        /// <summary>
        /// 开台计费类型列表
        /// </summary>
        public List<BaseDataViewModels.TimeChargeOfferDTO> TimeChargeOffers { get; set; }
        /// <summary>
        /// 区域列表
        /// </summary>
        public List<BaseDataViewModels.FloorSettingInfoView> Areas { get; set; }

        /// <summary>
        /// 套餐信息列表
        /// </summary>
        public List<BaseDataViewModels.DishPackageInfoView> DishPackages { get; set; }

        /// <summary>
        /// 替换套餐菜列表
        /// </summary>
        public List<BaseDataViewModels.DishPackageReplaceInfoView> DishPackageReplaces { get; set; }

        /// <summary>
        /// 套餐菜组列表
        /// </summary>
        public List<BaseDataViewModels.DishPackageGroupInfoView> DishPackageGroups { get; set; }
        /// <summary>
        /// 套餐数据
        /// </summary>
        public List<BaseDataViewModels.ResPackageView> AllPackageList { get; set; }

        /// <summary>
        /// PC 终端机信息
        /// </summary>
        public List<BaseDataViewModels.BiTerminalInfoView> Terminals { get; set; }

        /// <summary>
        /// 终端机区域绑定列表
        /// </summary>
        public List<BaseDataViewModels.BiTerminalBinderInfoView> TerminalBinders { get; set; }
        /// <summary>
        /// 口味选项组菜品映射列表
        /// </summary>
        public List<BaseDataViewModels.DishCookieMappingInfoView> DishCookieMapping { get; set; }

        /// <summary>
        /// P口味要求类型信息
        /// </summary>
        public List<BaseDataViewModels.RequestTypeInfoView> CookingTypes { get; set; }

        /// <summary>
        /// 菜品多规格映射信息
        /// </summary>
        public List<BaseDataViewModels.DishMultiMappingInfoView> DishMultiMappings { get; set; }

        /// <summary>
        /// 折扣方案数据列表
        /// </summary>
        public List<BaseDataViewModels.DiscountPriceSchemeViewModel> DiscountPriceSchemes { get; set; }

        /// <summary>
        /// 打印格式列表
        /// </summary>
        public List<BaseDataViewModels.PosPrintFormatMasterInfoView> PrintFormats { get; set; }

        /// <summary>
        /// 电显屏列表
        /// </summary>
        public List<BaseDataViewModels.EMenuProjectInfoView> EMenuProjects { get; set; }

        /// <summary>
        /// 点餐配置列表
        /// </summary>
        public List<BaseDataViewModels.EMenuConfigView> EMenuConfig { get; set; }

        /// <summary>
        /// 点餐特价策略
        /// </summary>
        public List<BaseDataViewModels.EMenuDishStrategyInfoView> EMenuDishStrategies { get; set; }

        /// <summary>
        /// 点餐特价策略详情
        /// </summary>
        public List<BaseDataViewModels.EMenuDishStrategyDetailInfoView> EMenuDishStrategyDetails { get; set; }


    }


    /// <summary>
    /// 结算数据模型
    /// </summary>
    public class SettleDataVModel
    {
        /// <summary>
        ///  结算单总的金额信息,用于显示
        /// </summary>
        public List<SettleDataAmountInfoVModel> AmountDesc { get; set; }

        /// <summary>
        ///  应付账款金额（ PayableDesc-  DiscountMoney)
        /// </summary>
        public decimal TotalPayableAmount { get; set; }
        /// <summary>
        /// 已实付金额
        /// </summary>
        public decimal ReceivedAmount { get; set; }

        /// <summary>
        /// 需付清金额（ 应付账款金额（TotalPayableAmount） -  已实付金额（ReceivedAmount））
        /// </summary>
        public decimal TotalObligationAmount { get; set; }

        /// <summary>
        /// 订单列表
        /// </summary>
        public List<SettleDataOrderVModel> Orders { get; set; }

        /// <summary>
        /// 开台订单Id
        /// </summary>
        public long EnterOrderId { get; set; }

        /// <summary>
        /// 会员卡
        /// </summary>
        public CardVModel MemberCard { get; set; }

        /// <summary>
        /// 就餐消费信息
        /// </summary>
        public PosConsumptionInfo Consumption { get; set; }

        /// <summary>
        /// 是否免茶位
        /// </summary>
        public bool IsFreeTea { get; set; }

        /// <summary>
        /// 是否使用了茶位费
        /// </summary>
        public bool HasTea { get; set; }

        /// <summary>
        /// 允许手动抹零金额
        /// 若订单结算单不包含锁定结算菜，则取CScateringConfigTabel中ConfigValue赋值
        /// 若订单结算单包含锁定结算菜，则取CScateringConfigTabel中LockSettleDishConfigValue赋值
        /// </summary>
        public decimal AllowManualCutAmount { get; set; }

        /// <summary>
        /// 应付账款金额（不含手动抹零金额）
        /// </summary>
        public decimal TotalPayableAmountNotForManualCutAmount { get; set; }

        /// <summary>
        /// 磨去面额
        /// </summary>
        public decimal VoucherAmount { get; set; }

        /// <summary>
        /// 当前订单可开发票金额
        /// </summary>
        public decimal CanInvoiceMoney { get; set; }

        /// <summary>
        /// 允许开发票最大金额设置
        /// </summary>
        public decimal MaxMoney { get; set; }

        /// <summary>
        /// 是否有需要确认重量散装菜
        /// </summary>
        public bool HasNeedConfirmWeighted { get; set; }

        /// <summary>
        /// 剩余金额(已实付金额-订单金额)
        /// </summary>
        public decimal ChangeAmount { get; set; }

        /// <summary>
        /// 存在待办菜
        /// </summary>
        public bool ExistsUndoneDish { get; set; }
        /// <summary>
        /// 是否存在加收记录
        /// </summary>
        public string FlagId { get; set; }
    }

    /// <summary>
    /// One order on the bill, together with the table it belongs to. A bill may hold several of
    /// these when tables are merged.
    /// </summary>
    public class SettleDataOrderVModel
    {
        /// <summary>
        /// Order header with its lines.
        /// </summary>
        public PosOrderInfo Order { get; set; }

        /// <summary>
        /// Table state for that order.
        /// </summary>
        public TableOrderVModel Table { get; set; }
    }

    /// <summary>
    ///  结算单总的金额信息,用于显示
    /// </summary>
    public class SettleDataAmountInfoVModel
    {
        /// <summary>
        /// AmountName and Amount are preformatted text for showing a label and its value. Amount is
        /// a string, so it is not meant for further arithmetic.
        /// </summary>
        public string AmountName { get; set; }

        /// <summary>
        /// Already formatted, so it should not be parsed back into a number.
        /// </summary>
        public string Amount { get; set; }
    }

    /// <summary>
    /// Table detail view. DiscountMoney, SummaryAmount and TotalAmount are computed by the service
    /// and only carried here.
    /// </summary>
    public class GetTableDetailInfoResponse
    {
        /// <summary>
        /// The current order on the table.
        /// </summary>
        public PosOrderInfo Order { get; set; }

        /// <summary>
        /// 优惠
        /// </summary>
        public decimal DiscountMoney { get; set; }

        /// <summary>
        /// 费用(含优惠前后)
        /// </summary>
        public decimal SummaryAmount { get; set; }

        /// <summary>
        /// 应付账款(含优惠前后)
        /// </summary>
        public decimal TotalAmount { get; set; }
    }

    /// <summary>
    /// Settings a client needs before converting a booking into an order.
    /// </summary>
    public class GetReservationVModelResponse
    {
        /// <summary>
        /// 预定金额设定的付款方式
        /// </summary>
        public BiPaymentPatternInfo BookAmountPayment { get; set; }

        /// <summary>
        /// 是否需要选择台位
        /// </summary>
        public bool IsNeedSelectTableForBookToOrder { get; set; }
    }

    /// <summary>
    /// Everything the ordering page needs at start-up: the order, member state, sold-out dishes,
    /// promotion gifts already given, and held orders.
    /// </summary>
    public class OrderDishPageInitResponse
    {
        /// <summary>
        /// 订单
        /// </summary>
        public PosOrderInfo Order { get; set; }

        /// <summary>
        ///  是否可以切换会员(true:可切换)
        /// </summary>
        public bool CanUseMemberPreferential { get; set; }

        /// <summary>
        ///  沽清列表
        /// </summary>
        public List<DALLALIN.RMS.BusinessLogicCommon.BizJosnConfig.Saleout.SaleOutVModel> ListSaleOutDishes { get; set; }

        /// <summary>
        /// 会员信息
        /// </summary>
        public CardVModel MemberCard { get; set; }

        /// <summary>
        /// 优惠已赠送数据
        /// </summary>
        public List<PromotionHasGiveQtyDataVModel> PromotionHasGiveQtyDatas { get; set; }

        /// <summary>
        /// 挂单列表
        /// </summary>
        public List<PosHangOrderInfo> HangOrders { get; set; }

        /// <summary>
        /// 优惠已赠送数据模型
        /// </summary>
        public class PromotionHasGiveQtyDataVModel
        {
            /// <summary>
            ///  订单明细Id
            /// </summary>
            public long DetailId { get; set; }

            /// <summary>
            /// 已赠送数量
            /// </summary>
            public decimal Qty { get; set; }
        }
    }
}
