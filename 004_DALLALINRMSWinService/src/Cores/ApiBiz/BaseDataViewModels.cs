using DALLALIN.RMS.BusinessLogicCommon.BizJosnConfig;
using DALLALIN.RMS.BusinessLogicCommon.BizJosnConfig.POS;
using DALLALIN.RMS.Models.Entitys;

namespace DALLALIN.RMS.WinService.Cores.ApiBiz;

/// <summary>
/// Container only: every shape used by the base-data responses is nested here, so callers name them
/// as BaseDataViewModels.X. It holds no state of its own.
/// </summary>
public class BaseDataViewModels
{
    #region EMenu

    /// <summary>
    /// 点餐配置
    /// </summary>
    public class EMenuConfigView
    {
        public long Id { get; set; }

        /// <summary>
        /// Raw JSON text handed on to the client without being parsed here, so its schema is set by
        /// whatever reads it.
        /// </summary>
        public string ConfigJson { get; set; }
    }

    /// <summary>
    /// 电显屏方案信息
    /// </summary>
    public class EMenuProjectInfoView
    {
        public long Id { get; set; }

        public string Name { get; set; }

        public string Content { get; set; }

        /// <summary>
        /// Width, Height and Direction are passed through as stored. No unit or allowed value for
        /// Direction is enforced here.
        /// </summary>
        public int Width { get; set; }

        public string Direction { get; set; }

        public int Height { get; set; }
    }

    /// <summary>
    /// 点餐特价策略信息
    /// </summary>
    public class EMenuDishStrategyInfoView
    {
        public long StrategyId { get; set; }

        public string StrategyName { get; set; }

        /// <summary>
        /// Integer flag, not a bool, like the other Is* fields in these views. Readers should treat
        /// it as a status code, not assume only 0 and 1.
        /// </summary>
        public int IsEnable { get; set; }
    }

    /// <summary>
    /// 点餐特价策略详情数据
    /// </summary>
    public class EMenuDishStrategyDetailInfoView
    {
        /// <summary>
        /// A detail row joins to its strategy through StrategyId. DataType decides what kind of
        /// record DataId refers to, so the pair must be read together.
        /// </summary>
        public long StrategyId { get; set; }

        public long DataId { get; set; }

        public int DataType { get; set; }
    }

    #endregion


    #region POS

    /// <summary>
    /// Pre-built tree for one set meal. Top-level required and optional dishes sit beside grouped
    /// ones, and each dish carries its own swap list.
    /// </summary>
    public class ResPackageView
    {
        /// <summary>
        /// The three lists start empty, so a package with no dishes or groups serialises as empty
        /// arrays rather than null. UnitIds is not initialised and stays null unless set.
        /// </summary>
        public ResPackageView()
        {
            MustPackageDishList = new List<ResPackageDishView>();
            NotMustPackageDishList = new List<ResPackageDishView>();
            PackageGroupList = new List<ResPackageGroupDishView>();
        }

        public long DishId { get; set; }
        public List<long> UnitIds { get; set; }

        /// <summary>
        /// 组列表
        /// </summary>
        public List<ResPackageGroupDishView> PackageGroupList { get; set; }

        /// <summary>
        /// Required and optional dishes are kept in separate lists, so the same dish should appear
        /// in only one of them for a given package.
        /// </summary>
        public List<ResPackageDishView> MustPackageDishList { get; set; }

        public List<ResPackageDishView> NotMustPackageDishList { get; set; }
    }

    /// <summary>
    /// 组
    /// </summary>
    public class ResPackageGroupDishView
    {
        /// <summary>
        /// Both lists start empty, so a group with no members still gives empty arrays to iterate.
        /// </summary>
        public ResPackageGroupDishView()
        {
            PackageGroupMustDishList = new List<ResPackageDishView>();
            PackageGroupNotMustDishList = new List<ResPackageDishView>();
        }

        public long PackageGroupId { get; set; }

        public List<ResPackageDishView> PackageGroupMustDishList { get; set; }

        public List<ResPackageDishView> PackageGroupNotMustDishList { get; set; }
    }

    /// <summary>
    /// Inherits DishId, UnitIds and CurrentDishPortionId from ResDishView. PackageDishId names the
    /// package slot, while DishId names the dish that fills it.
    /// </summary>
    public class ResPackageDishView : ResDishView
    {
        /// <summary>
        /// Starts with an empty swap list, so a dish that cannot be replaced still serialises an
        /// empty array.
        /// </summary>
        public ResPackageDishView()
        {
            ReplacePackageDishList = new List<ResReplacePackageDishView>();
        }

        public long PackageDishId { get; set; }

        public List<ResReplacePackageDishView> ReplacePackageDishList { get; set; }
    }

    /// <summary>
    /// One allowed swap for a package dish. ReplacePackageDishId identifies the swap row, while the
    /// inherited DishId is the substitute dish.
    /// </summary>
    public class ResReplacePackageDishView : ResDishView
    {
        public long ReplacePackageDishId { get; set; }
    }

    /// <summary>
    /// Common base for package entries. UnitIds has no initialiser here either, so it may be null
    /// after construction.
    /// </summary>
    public class ResDishView
    {

        public long DishId { get; set; }
        public List<long> UnitIds { get; set; }
        public ResDishView()
        { }

        /// <summary>
        /// The portion currently chosen for this dish, as opposed to the full set of allowed
        /// portions listed in UnitIds.
        /// </summary>
        public long CurrentDishPortionId { get; set; }
    }
    /// <summary>
    /// Bundles one time-charge offer with its time-slice details, so a client gets both in a single
    /// object per offer.
    /// </summary>
    public class TimeChargeOfferDTO
    {
        /// <summary>
        /// 优惠信息
        /// </summary>
        public TimeChargeOfferInfoView Offer { get; set; }
        /// <summary>
        /// 优惠信息详情
        /// </summary>
        public List<TimeChargeOfferDetailsInfoView> Details { get; set; }
    }

    #endregion

    #region 员工相关




    /// <summary>
    /// 员工信息
    /// </summary>
    public class StaffInfoView
    {
        /// <summary>
        /// 员工 id
        /// </summary>
        public int StaffId { get; set; }

        /// <summary>
        /// 员工编号
        /// </summary>
        public string StaffSerial { get; set; }

        /// <summary>
        /// 员工姓名
        /// </summary>
        public string StaffName { get; set; }

        /// <summary>
        /// 员工工牌号
        /// </summary>
        public string StaffCard { get; set; }
       
        /// <summary>
        /// 是否是系统级
        /// </summary>
        public int IsSystem { get; set; }
        

        /// <summary>
        /// Computed for display only and has no setter, so it is not read back from input. For
        /// example, serial "007" and name "Li" give "007[Li]". A null part shows as empty inside
        /// the brackets.
        /// </summary>
        public string StaffDisplayName => $"{StaffSerial}[{StaffName}]";

    }

    #endregion

    #region 前厅相关

    /// <summary>
    /// 茶位费信息
    /// </summary>
    public class TeaFeeInfoView
    {
        /// <summary>
        /// 茶位费Id
        /// </summary>
        public long TeaFeeId { get; set; }

        /// <summary>
        /// 茶位费分组 ID
        /// </summary>
        public long TeaFeeGroupId { get; set; }

        /// <summary>
        /// 营业时段计费 ID
        /// </summary>
        public long BusinessTimespanId { get; set; }

        /// <summary>
        /// 餐台类型 ID
        /// </summary>
        public long TableTypeId { get; set; }

        /// <summary>
        /// 菜品 ID
        /// </summary>
        public long DishId { get; set; }

        /// <summary>
        /// 菜品规格 ID
        /// </summary>
        public long DishPortionsId { get; set; }

        /// <summary>
        /// 是否是默认计费菜
        /// </summary>
        public int IsDefault { get; set; }

        /// <summary>
        /// 计费类型
        /// </summary>
        public int TeaFeeType { get; set; }
        /// <summary>
        /// 职位编号
        /// </summary>
        public int FeeNum { get; set; }
    }

    /// <summary>
    /// 备注信息
    /// </summary>
    public class RequestInfoView
    {
        /// <summary>
        /// 备注 ID
        /// </summary>
        public long RequestId { get; set; }

        /// <summary>
        /// 备注编号
        /// </summary>
        public string RequestSerial { get; set; }

        /// <summary>
        /// 备注名称
        /// </summary>
        public string RequestName { get; set; }

        /// <summary>
        /// 助记码
        /// </summary>
        public string MnemonicCode { get; set; }

        /// <summary>
        /// 单价
        /// </summary>
        public decimal RequestPrice { get; set; }

        /// <summary>
        /// 排序索引
        /// </summary>
        public decimal SortIndex { get; set; }

        /// <summary>
        /// 要求类型
        /// </summary>
        public int RequestTypeId { get; set; }

        /// <summary>
        /// 是否要求数量，状态码 | 0:因菜而异|1:是|2:否
        /// </summary>
        public int IsRequestNum { get; set; }

        /// <summary>
        /// 要求因菜而异时，用菜数量启用要求数量，状态码 | 0:数量无影响（即要求数量=0时只处理一次）|1:随数量
        /// </summary>
        public int IsRequestNumWithDish { get; set; }
    }

    /// <summary>
    /// 餐台信息
    /// </summary>
    public class DiningTableInfoView
    {
        /// <summary>
        /// 餐台 id
        /// </summary>
        public long DiningTableId { get; set; }

        /// <summary>
        /// 餐台类型 id
        /// </summary>
        public long DiningTableTypeId { get; set; }

        /// <summary>
        /// 餐台编号
        /// </summary>
        public string TableSerial { get; set; }

        /// <summary>
        /// 餐台名称
        /// </summary>
        public string TableName { get; set; }
    }

    /// <summary>
    /// 菜品信息
    /// </summary>
    public class DishInfoView
    {
        /// <summary>
        /// 菜品 ID
        /// </summary>
        public long DishId { get; set; }

        /// <summary>
        /// 菜品类型 ID
        /// </summary>
        public long DishTypeId { get; set; }

        /// <summary>
        /// 菜品名称
        /// </summary>
        public string DishName { get; set; }

        /// <summary>
        /// 套餐类型 | 0：普通菜品 ，1.固定套餐，2.可选套餐
        /// </summary>
        public int PackageCategory { get; set; }

        /// <summary>
        /// 是否时价菜
        /// </summary>
        public int IsSpecial { get; set; }

        /// <summary>
        /// 菜品编号
        /// </summary>
        public string DishSerial { get; set; }

        /// <summary>
        /// 菜品简拼
        /// </summary>
        public string DishSpell { get; set; }

        /// <summary>
        /// 菜品属性
        /// </summary>
        public int DishProperty { get; set; }

        /// <summary>
        /// 菜品价格类型
        /// </summary>
        public int IsRandomPrice { get; set; }

        /// <summary>
        /// 菜品称重属性，0：不称重,1：重量菜，2：计重菜,3：价值计重菜
        /// </summary>
        public int IsConfirmWeight { get; set; }

        /// <summary>
        /// 当称重为1时，此属性才有效。此项为0时固定包装菜，1时为散装菜
        /// </summary>
        public int IsTemporary { get; set; }

        /// <summary>
        /// 是否允许打折
        /// </summary>
        public int IsRateDiscount { get; set; }

        /// <summary>
        /// 排序索引
        /// </summary>
        public decimal SortIndex { get; set; }

        /// <summary>
        /// 是否允许改份数
        /// </summary>
        public int IsModifyNum { get; set; }

        /// <summary>
        /// 菜品简介
        /// </summary>
        public string DishSummary { get; set; }

        /// <summary>
        /// 菜品介绍
        /// </summary>
        public string DishIntroduction { get; set; }

        /// <summary>
        ///  是否允许最低消费
        /// </summary>
        public int EnabledMinCharge { get; set; }

        /// <summary>
        /// 是否有菜品详情图片，0：没有，1：有
        /// </summary>
        public int IsDetailImgSlider { get; set; }

        /// <summary>
        /// 是否有菜品图详情文本
        /// </summary>
        public int IsDetail { get; set; }

        /// <summary>
        /// 辣度信息
        /// </summary>
        public int DishLabelPungencyDegree { get; set; }

        /// <summary>
        /// 推荐等级
        /// </summary>
        public int DishLabelRecommendLevel { get; set; }

        /// <summary>
        /// 是否启用
        /// </summary>
        public int IsEnable { get; set; }
        /// <summary>
        /// 是否时券菜 1=是 0 =否
        /// </summary>
        public int IsTicketPay { get; set; }
    }

    

    /// <summary>
    /// 菜品类型信息
    /// </summary>
    public class DishTypeInfoView
    {
        /// <summary>
        ///  类型 ID
        /// </summary>
        public long DishTypeId { get; set; }

        /// <summary>
        /// 父 ID
        /// </summary>
        public long ParentId { get; set; }

        /// <summary>
        /// 菜类编号
        /// </summary>
        public string DishTypeSerial { get; set; }

        /// <summary>
        /// 助记码
        /// </summary>
        public string MnemonicCode { get; set; }

        /// <summary>
        /// 菜类名称
        /// </summary>
        public string DishTypeName { get; set; }

        /// <summary>
        /// 排序码
        /// </summary>
        public decimal SortOrder { get; set; }
    }

    /// <summary>
    /// 菜品规格信息
    /// </summary>
    public class DishPortionsInfoView
    {
        /// <summary>
        /// 菜品规格 ID
        /// </summary>
        public long DishPortionsId { get; set; }

        /// <summary>
        /// 菜品规格名称
        /// </summary>
        public string DishPortionsName { get; set; }

        /// <summary>
        /// 是否默认规格
        /// </summary>
        public int IsDefaultPortions { get; set; }
    }

    /// <summary>
    /// 菜品规格映射信息
    /// </summary>
    public class DishPortionsMappingInfoView
    {
        /// <summary>
        /// 菜品 ID
        /// </summary>
        public long DishId { get; set; }

        /// <summary>
        /// 菜品规格 ID
        /// </summary>
        public long DishPortionsId { get; set; }

        /// <summary>
        /// 是否默认
        /// </summary>
        public int IsDefault { get; set; }

        /// <summary>
        /// 排序INDEX
        /// </summary>
        public decimal SortIndex { get; set; }
    }

    /// <summary>
    /// 原因信息
    /// </summary>
    public class ReasonInfoView
    {
        /// <summary>
        /// 原因 id
        /// </summary>
        public long ReasonId { get; set; }

        /// <summary>
        /// 原因类型
        /// </summary>
        public int ReasonType { get; set; }

        /// <summary>
        /// 原因
        /// </summary>
        public string Reason { get; set; }
    }

    /// <summary>
    /// 部门资料数据
    /// </summary>
    public class BiDepartmentArchivesInfoView
    {
        /// <summary>
        /// 档案 ID
        /// </summary>
        public int DepartmentArchivesId { get; set; }

        /// <summary>
        /// 部门编号
        /// </summary>
        public string DepartmentSerial { get; set; }

        /// <summary>
        /// 部门名称
        /// </summary>
        public string DepartmentName { get; set; }
    }

    /// <summary>
    /// 配置集合
    /// </summary>
    public class BizConfigs
    {
        /// <summary>
        /// PC端配置
        /// </summary>
        public PosGlobalConfigVModel OfflineConfig { get; set; }

        /// <summary>
        /// 在线端配置
        /// </summary>
        public ShopSystemConfigVModel OnlineConfig { get; set; }
    }


    /// <summary>
    /// 营业时段信息
    /// </summary>
    public class BusinessTimespanInfoView
    {
        /// <summary>
        /// 营业时间 id
        /// </summary>
        public long BusinessTimespanId { get; set; }

        /// <summary>
        /// 营业时段编号
        /// </summary>
        public string BusinessTimespanSerial { get; set; }

        /// <summary>
        /// 名称
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// 启用时间
        /// </summary>
        public string BeginTime { get; set; }

        /// <summary>
        /// 结束时间
        /// </summary>
        public string EndTime { get; set; }
    }

    /// <summary>
    /// 假期设置信息
    /// </summary>
    public class HolidaysSettingInfoView
    {
        /// <summary>
        /// Only the date part is meaningful here. Any time component it carries is passed through
        /// unchanged.
        /// </summary>
        public DateTime HolidayDate { get; set; }
    }

    /// <summary>
    /// 餐台类型数据
    /// </summary>
    public class DiningTableTypeInfoView
    {
        /// <summary>
        /// 餐台类型 id
        /// </summary>
        public long DiningTableTypeId { get; set; }

        /// <summary>
        /// 开台费用
        /// </summary>
        public decimal TypeFee { get; set; }

        /// <summary>
        /// 餐台实付类型
        /// </summary>
        public int TypeFeeCalculateType { get; set; }

        /// <summary>
        /// 菜品价格类型
        /// </summary>
        public int DishPriceType { get; set; }

        /// <summary>
        /// 开台计费类型
        /// </summary>
        public int TimeChargeType { get; set; }

        /// <summary>
        /// 开台优惠ID
        /// </summary>
        public string TimeChargeOfferId { get; set; }

        /// <summary>
        /// 是否启用忽略时间
        /// </summary>
        public int EnableIgnoreTime { get; set; }

        /// <summary>
        /// 忽略时间金额
        /// </summary>
        public decimal IgnoreTimeAmount { get; set; }
    }

    /// <summary>
    /// 付款方式
    /// </summary>
    public class PaymentPatternInfoView
    {
        /// <summary>
        /// 付款方式 id
        /// </summary>
        public long PaymentPatternId { get; set; }

        /// <summary>
        /// 付款方式类型
        /// </summary>
        public int PaymentPatternType { get; set; }

        /// <summary>
        /// 第三方类型
        /// </summary>
        public int ThirdPaymentType { get; set; }

        /// <summary>
        /// 付款方式
        /// </summary>
        public string PaymentPatternName { get; set; }

        /// <summary>
        /// 符号
        /// </summary>
        public string Symbol { get; set; }

        /// <summary>
        /// 结算属性
        /// </summary>
        public int PaymentProperty { get; set; }

        /// <summary>
        /// 快捷键
        /// </summary>
        public string ShortcutKey { get; set; }

        /// <summary>
        /// 排序索引
        /// </summary>
        public decimal SortIndex { get; set; }

        /// <summary>
        /// 是否找零
        /// </summary>
        public int IsChange { get; set; }

        /// <summary>
        /// 是否开发票
        /// </summary>
        public int IsInvoice { get; set; }

        /// <summary>
        /// 是否系统级
        /// </summary>
        public int IsSystem { get; set; }
        /// <summary>
        /// 实际金额（中间计算使用）
        /// </summary>
        public decimal RealAmount { get; set; }
        /// <summary>
        /// 面额（"面额（显示属性）"）
        /// </summary>
        public decimal DenominationAmount { get; set; }
        /// <summary>
        /// 券固定数量（为0时可自由设置数量，非0时固定数量）
        /// </summary>
        public uint FixedTicketNumber { get; set; }
        /// <summary>
        /// FixedTicketNumber 为0（自由设置数量）=》忽略；非0（固定数量）=》=1
        /// </summary>
        public sbyte IsFixedTicket { get; set; }
    }

    /// <summary>
    /// 开台费优惠信息
    /// </summary>
    public class TimeChargeOfferInfoView
    {
        /// <summary>
        /// 开台优惠 ID
        /// </summary>
        public long TimeChargeOfferId { get; set; }

        /// <summary>
        /// 优惠名称
        /// </summary>
        public string OfferName { get; set; }

        /// <summary>
        /// 计费类型
        /// </summary>
        public int TimeChargeType { get; set; }

        /// <summary>
        /// 封顶金额
        /// </summary>
        public decimal LimitMaxAmount { get; set; }

        /// <summary>
        /// 不足分钟按分钟计算
        /// </summary>
        public int LimitMinTime { get; set; }

        /// <summary>
        /// 设置时间单位
        /// </summary>
        public int TimeMinuteUnit { get; set; }

        /// <summary>
        /// 是否启用首时间段
        /// </summary>
        public int EnableFirstTime { get; set; }

        /// <summary>
        /// 首时间段分钟
        /// </summary>
        public int FirstTimeMinute { get; set; }

        /// <summary>
        /// 首时间段金额
        /// </summary>
        public decimal FirstTimeAmount { get; set; }

        /// <summary>
        /// 是否启用人头费
        /// </summary>
        public int EnableServiceCharge { get; set; }

        /// <summary>
        /// 人头费用 json
        /// </summary>
        public string ServiceChargeSetting { get; set; }

        /// <summary>
        /// 套餐计费 json
        /// </summary>
        public string PackageSetting { get; set; }
    }

    /// <summary>
    /// 营业时间段与访问优惠信息均有此结构
    /// </summary>
    public class TimeChargeOfferDetailsInfoView
    {
        /// <summary>
        /// 详情 Id
        /// </summary>
        public long TimeChargeOfferDetailsId { get; set; }

        /// <summary>
        /// 开始时间
        /// </summary>
        public DateTime BeginTime { get; set; }

        /// <summary>
        /// 结束时间
        /// </summary>
        public DateTime EndTime { get; set; }

        /// <summary>
        /// 时长
        /// </summary>
        public int TimeMinutes { get; set; }

        /// <summary>
        /// 费用
        /// </summary>
        public decimal Amount { get; set; }

        /// <summary>
        /// 折扣率
        /// </summary>
        public int Discount { get; set; }
    }

    /// <summary>
    /// 区域设置信息
    /// </summary>
    public class FloorSettingInfoView
    {
        /// <summary>
        /// Area key. BmFloorStrategyMapInfoView refers back to an area through this same id.
        /// </summary>
        public long FloorSettingId { get; set; }

        public string FloorName { get; set; }
    }

    /// <summary>
    /// Links an area to a strategy. StrategyType decides which table StrategyId points into, so the
    /// two must be read as a pair.
    /// </summary>
    public class BmFloorStrategyMapInfoView
    {
        public long FloorSettingId { get; set; }

        /// <summary>
        /// 策略类型
        /// </summary>
        public int StrategyType { get; set; }

        /// <summary>
        /// 策略数据 ID
        /// </summary>
        public long StrategyId { get; set; }
    }

    /// <summary>
    /// 套餐信息
    /// </summary>
    public class DishPackageInfoView
    {
        /// <summary>
        /// 套餐菜 ID
        /// </summary>
        public long PackageDishId { get; set; }

        /// <summary>
        /// 菜品 ID
        /// </summary>
        public long DishId { get; set; }

        /// <summary>
        /// 套餐 ID
        /// </summary>
        public long PackageId { get; set; }

        /// <summary>
        /// 是否必选
        /// </summary>
        public int IsMust { get; set; }

        /// <summary>
        /// 是否允许替换
        /// </summary>
        public int CanReplace { get; set; }

        /// <summary>
        /// DishNum and OrderNum are decimal so that fractional quantities can be carried. No range
        /// check is done here.
        /// </summary>
        public decimal DishNum { get; set; }

        /// <summary>
        /// Kept separate from DishNum. This class does not tie the two values together.
        /// </summary>
        public decimal OrderNum { get; set; }

        /// <summary>
        /// 菜品规格 ID
        /// </summary>
        public long DishPortionsId { get; set; }

        /// <summary>
        /// 默认选择
        /// </summary>
        public int IsDefaultSelect { get; set; }

        /// <summary>
        /// A price for this dish inside the package, kept apart from the dish's normal menu price.
        /// </summary>
        public decimal SubDishPrice { get; set; }

        /// <summary>
        /// 组 ID
        /// </summary>
        public long DishPackageGroupId { get; set; }
    }

    /// <summary>
    /// 替换套餐菜品实体
    /// </summary>
    public class DishPackageReplaceInfoView
    {
        /// <summary>
        /// 替换套餐菜 ID
        /// </summary>
        public long PackageDishReplaceId { get; set; }

        /// <summary>
        /// 套餐菜 ID
        /// </summary>
        public long PackageDishId { get; set; }

        /// <summary>
        /// 套餐 ID
        /// </summary>
        public long PackageId { get; set; }

        /// <summary>
        /// 菜品 ID
        /// </summary>
        public long DishId { get; set; }

        /// <summary>
        /// 数量
        /// </summary>
        public decimal DishNum { get; set; }

        /// <summary>
        /// 加价
        /// </summary>
        public decimal PriceChanging { get; set; }

        /// <summary>
        /// 菜品规格 ID
        /// </summary>
        public long DishPortionsId { get; set; }
        /// <summary>
        /// Sort key for swaps within one package dish. It is decimal, so values can be placed
        /// between existing ones without renumbering.
        /// </summary>
        public decimal SortIndex { get; set; }
    }

    /// <summary>
    /// 套餐设置组信息
    /// </summary>
    public class DishPackageGroupInfoView
    {
        /// <summary>
        /// 套餐组 ID
        /// </summary>
        public long DishPackageGroupId { get; set; }

        /// <summary>
        /// 套餐组名
        /// </summary>
        public string DishPackageGroupName { get; set; }

        /// <summary>
        /// 数量
        /// </summary>
        public decimal DishNum { get; set; }

        /// <summary>
        /// 最小数量
        /// </summary>
        public decimal MinDishCount { get; set; }

        /// <summary>
        /// 套餐 ID
        /// </summary>
        public long PackageId { get; set; }

        /// <summary>
        /// 不能选择同一菜品
        /// </summary>
        public decimal OnlyOneForSameDish { get; set; }

        /// <summary>
        /// 排序码
        /// </summary>
        public int SortIndex { get; set; }
    }

    /// <summary>
    /// 餐厅终端机信息
    /// </summary>
    public class BiTerminalInfoView
    {
        /// <summary>
        /// 终端机 ID
        /// </summary>
        public long TerminalId { get; set; }

        /// <summary>
        /// 终端机名
        /// </summary>
        public string TerminalName { get; set; }

        /// <summary>
        /// 终端机唯一编号
        /// </summary>
        public string UniqueCode { get; set; }

        /// <summary>
        /// 授权码
        /// </summary>
        public string EncryptCode { get; set; }

        /// <summary>
        /// 终端类型
        /// </summary>
        public int TerminalType { get; set; }

        /// <summary>
        /// 绑定类型
        /// </summary>
        public int BinderType { get; set; }
    }

    /// <summary>
    /// 终端机区域绑定信息
    /// </summary>
    public class BiTerminalBinderInfoView
    {
        /// <summary>
        /// 终端机 ID
        /// </summary>
        public long TerminalId { get; set; }

        /// <summary>
        /// 绑定类型
        /// </summary>
        public int BinderType { get; set; }

        /// <summary>
        /// 绑定数据 ID
        /// </summary>
        public long BinderDataId { get; set; }
    }

    /// <summary>
    /// 菜口味选项组菜品映射信息
    /// </summary>
    public class DishCookieMappingInfoView
    {
        /// <summary>
        /// 菜品 ID
        /// </summary>
        public long DishId { get; set; }

        /// <summary>
        /// 口味选项组 ID
        /// </summary>
        public long DishCookieId { get; set; }
    }

    /// <summary>
    /// 口味要求类型信息
    /// </summary>
    public class RequestTypeInfoView
    {
        /// <summary>
        /// 要求类型 ID
        /// </summary>
        public long RequestTypeId { get; set; }

        /// <summary>
        /// 要求类型名称
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// 是否允许多选
        /// </summary>
        public int AllowMultipleSelect { get; set; }

        /// <summary>
        /// 是否必选
        /// </summary>
        public int IsMustChoice { get; set; }

        /// <summary>
        /// 必选数量
        /// </summary>
        public int MustChoiceNum { get; set; }

        /// <summary>
        /// 排序索引
        /// </summary>
        public decimal SortIndex { get; set; }
    }

    /// <summary>
    /// 菜品多规格映射信息
    /// </summary>
    public class DishMultiMappingInfoView
    {
        /// <summary>
        /// 主项菜品 ID
        /// </summary>
        public long MainDishId { get; set; }

        /// <summary>
        /// 主项菜品规格 ID
        /// </summary>
        public long MainDishPortionsId { get; set; }

        /// <summary>
        /// 子项目菜品 ID
        /// </summary>
        public long SubDishId { get; set; }

        /// <summary>
        /// 子项菜品规格 ID
        /// </summary>
        public long SubDishPortionsId { get; set; }
    }

    /// <summary>
    /// 菜与规格品最低消费的映射关系
    /// </summary>
    public class BiDishUnitSpecialMapInfoView
    {
        /// <summary>
        /// 菜Id
        /// </summary>
        public long DishId { get; set; }
        /// <summary>
        /// 规格Id
        /// </summary>
        public long SpecId { get; set; }
        /// <summary>
        /// 最低消费数量
        /// </summary>
        public decimal MinOrderNum { get; set; }
    }

    /// <summary>
    /// 方案信息
    /// </summary>
    public class BiPriceSchemeInfoView
    {
        /// <summary>
        /// 方案 ID
        /// </summary>
        public long PriceSchemeId { get; set; }

        /// <summary>
        /// 方案编号
        /// </summary>
        public string SchemeName { get; set; }

        /// <summary>
        /// 有效开始日期
        /// </summary>
        public DateTime ValidBeginDate { get; set; }

        /// <summary>
        /// 有效结束日期
        /// </summary>
        public DateTime ValidEndDate { get; set; }

        /// <summary>
        /// 有效开始时间
        /// </summary>
        public string ValidBeginTime { get; set; }

        /// <summary>
        /// 有效结束时间
        /// </summary>
        public string ValidEndTime { get; set; }

        /// <summary>
        /// 折扣方式
        /// </summary>
        public int DiscountType { get; set; }

        /// <summary>
        /// 审核时间
        /// </summary>
        public DateTime AuditTime { get; set; }

        /// <summary>
        /// 是否启用节假日
        /// </summary>
        public int IsHolidayEnable { get; set; }

        /// <summary>
        /// 是否允许整单折扣
        /// </summary>
        public int IsDiscount { get; set; }

        /// <summary>
        /// 是否允许菜品享受营销优惠
        /// </summary>
        public int IsDishAutoUse { get; set; }

        /// <summary>
        /// 节假日优先级
        /// </summary>
        public int HolidayPriority { get; set; }
    }

    /// <summary>
    /// 饭店折扣方案
    /// </summary>
    public class DiscountPriceSchemeViewModel
    {
        /// <summary>
        /// One scheme with its per-category discount rates and active weekdays. All three parts
        /// join on PriceSchemeId.
        /// </summary>
        public BiPriceSchemeInfoView PriceScheme { get; set; }
        /// <summary>
        /// One row per dish category. DiscountRate is an int, so the scheme rate is stored as a
        /// whole number.
        /// </summary>
        public List<BiPriceSchemeDiscountDetailInfoView> PriceSchemeDiscountDetails { get; set; }
        /// <summary>
        /// Lists the weekdays on which the scheme applies, as integers in WeekDay.
        /// </summary>
        public List<BiPriceSchemeWeekInfoView> PriceSchemeWeeks { get; set; }
    }

    /// <summary>
    /// 方案菜品类型信息
    /// </summary>
    public class BiPriceSchemeDiscountDetailInfoView
    {
        /// <summary>
        ///菜类型 ID
        /// </summary>
        public long DishTypeId { get; set; }

        /// <summary>
        /// 折扣率
        /// </summary>
        public int DiscountRate { get; set; }

        /// <summary>
        /// 方案 ID
        /// </summary>
        public long PriceSchemeId { get; set; }
    }

    /// <summary>
    /// 方案折扣周期信息
    /// </summary>
    public class BiPriceSchemeWeekInfoView
    {
        /// <summary>
        /// 方案 ID
        /// </summary>
        public long PriceSchemeId { get; set; }

        /// <summary>
        /// 周几
        /// </summary>
        public int WeekDay { get; set; }
    }

    /// <summary>
    /// Pos 打印格式主档信息
    /// </summary>
    public class PosPrintFormatMasterInfoView
    {
        /// <summary>
        /// Master record for a print format. BillTypeNo decides which bill type the format applies
        /// to.
        /// </summary>
        public long PrintFormatMasterId { get; set; }

        /// <summary>
        /// An integer code. Its meaning is fixed outside this class.
        /// </summary>
        public int BillTypeNo { get; set; }

        /// <summary>
        /// Display name of the format. The layout itself is not part of this view.
        /// </summary>
        public string FormatName { get; set; }
    }

    #endregion
}
