using DALLALIN.RMS.BusinessLogicCommon;
using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.BusinessLogicCommon.Enums.Member;
using DALLALIN.RMS.BusinessLogicCommon.Models;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.ExtraVModels;
using DALLALIN.RMS.BusinessLogicCommon.POSBiz.Enums;
using DALLALIN.RMS.BusinessLogicCommon.POSBiz.Models;
using DALLALIN.RMS.Models.Entitys;
using DALLALIN.RMS.Models.Enums;
using DALLALIN.RMS.Models.Enums.Invoice;
using DALLALIN.RMS.Models.ResponseModel.Member;
using DALLALIN.RMS.Models.ViewModels.Consumption;
using DALLALIN.RMS.Models.ViewModels.Invoice;
using DALLALIN.RMS.Models.ViewModels.TakeNumber;

namespace DALLALIN.RMS.Models.ViewModels.MPos
{
    /// <summary>
    /// 获取底部信息请求
    /// </summary>
    public class GetInitShopInfoByLANResult
    {
        /// <summary>
        /// 获取所有配置
        /// </summary>
        public List<SystemConfigInfo> SystemConfigs { get; set; } = null;

        /// <summary>
        /// 获取pos网络配置信息
        /// </summary>
        public string? PosLocalConfigJson { get; set; } = null;

        /// <summary>
        /// Web API 服务端口号配置
        /// </summary>
        public string WebAPIPort { get; set; }

        /// <summary>
        /// 服务端IP订地址
        /// </summary>
        public string ServerHostPort { get; set; }

        /// <summary>
        /// 本地服务运行配置标识:LAN/WAN
        /// </summary>
        public string ApiRunFlag { get; set; }
    }

    /// <summary>
    /// 获取底部信息请求
    /// </summary>
    public class GetLanConnectionInfoResult
    {
        /// <summary>
        /// 获取本机的所有ipv4地址
        /// </summary>
        public List<string> ServiceIPList { get; set; }

        /// <summary>
        /// Web API 服务端口号配置
        /// </summary>
        public string WebAPIPort { get; set; }

        /// <summary>
        /// 服务端IP订地址
        /// </summary>
        public string ServerHostPort { get; set; }

        /// <summary>
        /// 本地服务运行配置标识:LAN/WAN
        /// </summary>
        public string ApiRunFlag { get; set; }
    }

    /// <summary>
    /// 获取点餐详情请求
    /// </summary>
    public class GetOrderDetailRequest
    {
        /// <summary>
        /// 消费明细ID
        /// </summary>
        public long ConsumptionId { get; set; }

        /// <summary>
        /// 强制刷新会员信息
        /// </summary>
        public bool RefreshMember { get; set; } = false;

        /// <summary>
        /// 订单上下文类型：KTV 还是 Restaurant
        /// 默认为 Restaurant
        /// </summary>
        public MPosOrderContextType OrderContextType { get; set; } = MPosOrderContextType.Restaurant;
    }

    /// <summary>
    /// 获取点餐详情请求（单据逻辑获取，不包含单据内容）
    /// </summary>
    public class GetOrderLogicRequest
    {
        /// <summary>
        /// 消费明细ID
        /// </summary>
        public long ConsumptionId { get; set; }
    }

    /// <summary>
    /// MPos获取快餐结款下单页面 - 最近的快餐挂单接口请求
    /// </summary>
    public class GetCurrentSnackOrderRequest
    {
        /// <summary>
        /// 强制重新计算跨日订单会员
        /// </summary>
        public bool RefreshMember { get; set; } = false;
    }

    /// <summary>
    /// MPos快餐挂单请求
    /// </summary>
    public class SnackHangOrderRequest
    {
        /// <summary>
        /// 当前快餐车车辆列表
        /// </summary>
        public string CartContent { get; set; }
    }

    /// <summary>
    /// MPos-获取促销管理相关的系统配置返回结果
    /// </summary>
    public class GetSaleoutConfigsResult
    {
        /// <summary>
        /// 配置项列表（统一字符串格式，由前端解析）
        /// enableAutoReturnGoods|returnTime|returnMaxHour|synPromotionPolicy|enableIntradayRebase
        /// </summary>
        public string Data { get; set; }
    }

    /// <summary>
    /// MPos-从云端复制数据请求
    /// </summary>
    public class GetShopInfoFromCloudRequest
    {
        /// <summary>
        /// 门店编码
        /// </summary>
        public string ShopCode { get; set; }

        /// <summary>
        /// 用户名
        /// </summary>
        public string UserName { get; set; }

        /// <summary>
        /// 密码（明文，由接口内部进行RSA解密）
        /// </summary>
        public string Password { get; set; }
    }

    /// <summary>
    /// MPos-从云端复制数据结果
    /// </summary>
    public class GetShopInfoFromCloudResult
    {

        /// <summary>
        /// Carries the copy outcome as a single string. It is null when the service does not set
        /// it.
        /// </summary>
        public string Result { get; set; }
    }

    /// <summary>
    /// Registration check result for this client. The shop fields stay null and IsRegistered stays
    /// false when the service returns no shop for the client.
    /// </summary>
    public class CheckClientResponse
    {
        /// <summary>
        /// The shop identity fields are nullable, so callers must not assume they are filled when
        /// IsRegistered is false.
        /// </summary>
        public string? ShopKey { get; set; }
        public string? ShopCode { get; set; }
        public string? ShopName { get; set; }
        public string? OrgId { get; set; }
        /// <summary>
        /// Defaults to false when the property is absent from the response, so a missing value
        /// reads as not registered.
        /// </summary>
        public bool IsRegistered { get; set; }
        /// <summary>
        /// Declared non-nullable but has no initializer, so it is null if the response omits it.
        /// </summary>
        public string Mac { get; set; }
    }

    /// <summary>
    /// MPos开启交接班请求模型
    /// </summary>
    public class MPosOpenHandoverRequest
    {
        /// <summary>
        /// 备用金金额
        /// </summary>
        public decimal ReserveFee { get; set; } = 0m;

        /// <summary>
        /// 交接班设置ID
        /// </summary>
        public long HandoverShiftId { get; set; } = 0;
    }

    /// <summary>
    /// MPos开启交接班响应模型
    /// </summary>
    public class MPosOpenHandoverResult
    {
        /// <summary>
        /// 交接班ID
        /// </summary>
        public long HandoverId { get; set; }
    }

    /// <summary>
    /// MPos员工登录请求模型
    /// </summary>
    public class LoginRequest
    {
        /// <summary>
        /// 登录账号
        /// </summary>
        public string UserName { get; set; }

        /// <summary>
        /// 登录密码
        /// </summary>
        public string Password { get; set; }
    }

    /// <summary>
    /// MPos员工登录响应模型
    /// </summary>
    public class LoginResult
    {
        /// <summary>
        /// 登录的员工ID
        /// </summary>
        public long StaffId { get; set; }

        /// <summary>
        /// 登录的员工备注
        /// </summary>
        public string StaffSerial { get; set; }

        /// <summary>
        /// 登录的员工名称
        /// </summary>
        public string StaffName { get; set; }

        /// <summary>
        /// 门店雪花workId
        /// </summary>
        public int SnowFlakeWorkerId { get; set; }

        /// <summary>
        /// 品牌ID
        /// </summary>
        public long BrandId { get; set; }

        /// <summary>
        /// 终端设备ID
        /// </summary>
        public long TerminalId { get; set; }

        /// <summary>
        /// 登录用户信息（包含权限等）
        /// </summary>
        public LoginInfo LoginInfo { get; set; }

        /// <summary>
        /// 当前最新交接班ID
        /// </summary>
        public long CurrentHandoverId { get; set; }

        /// <summary>
        /// 当前pos客户端版本号（服务器端需要存储一份pos客户端exe的最新版本，识别是否需要更新）
        /// 来源于WarehouseHandlerService:GetPOSClientAutoUpdateConfig
        /// </summary>
        public string? CurrentPosVersion { get; set; }
    }


    /// <summary>
    /// MPos会员开卡：获取会员开卡下拉框初始化数据
    /// </summary>
    public class MemberCreateInitDataResult
    {
        /// <summary>
        /// 会员卡类型列表
        /// </summary>
        public List<MemberCardTypeResponse> CardTypes { get; set; }

        /// <summary>
        /// 会员标签列表
        /// </summary>
        public List<DropDownResponseVModel> MemberTags { get; set; }
    }


    #region 会员开卡相关模型

    /// <summary>
    /// 会员开卡请求模型
    /// </summary>
    public class MposMemberOpenCardRequest
    {
        /// <summary>
        /// 会员ID（用于复用已有会员）
        /// </summary>
        public long MemberId { get; set; }

        /// <summary>
        /// 手机号（必须，唯一标识）
        /// </summary>
        public string Mobile { get; set; }

        /// <summary>
        /// 会员姓名
        /// </summary>
        public string? MemberName { get; set; }

        /// <summary>
        /// 性别：0=未知，1=男，2=女
        /// </summary>
        public int Sex { get; set; }

        /// <summary>
        /// 生日
        /// </summary>
        public DateTime? Birthday { get; set; }

        /// <summary>
        /// 生日类型：0=公历 1=农历
        /// </summary>
        public int BirthdayType { get; set; } = 1;

        /// <summary>
        /// 地址
        /// </summary>
        public string? Address { get; set; }

        /// <summary>
        /// 会员标签ID列表
        /// </summary>
        public List<long> TagIds { get; set; }

        /// <summary>
        /// 会员卡类型ID
        /// </summary>
        public long CardTypeId { get; set; }

        /// <summary>
        /// 卡片等级ID
        /// </summary>
        public long CardLevelId { get; set; }

        /// <summary>
        /// 密码（使用Md5Psd功能加密）
        /// </summary>
        public string Password { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        public string? Remark { get; set; }
    }

    #endregion

    #region 会员登录相关模型

    /// <summary>
    /// 会员登录请求模型
    /// </summary>
    public class MemberLoginRequest
    {
        /// <summary>
        /// 会员卡详情（当 LoginType 为 Card 时必填）
        /// 包含：卡ID、卡号、密码等信息
        /// 内部会自动判断：卡ID有效→卡查询，否则→卡号查询
        /// </summary>
        public CardDetailVModel Card { get; set; }

        /// <summary>
        /// 消费明细ID
        /// </summary>
        public long ConsumptionId { get; set; }

        /// <summary>
        /// 登录方式 Card:卡号查询 Mobile:手机号查询 Auth:授权码查询
        /// </summary>
        public MemberLoginType LoginType { get; set; }

        /// <summary>
        /// 订单上下文类型：KTV 还是 Restaurant
        /// 默认为 Restaurant
        /// </summary>
        public MPosOrderContextType OrderContextType { get; set; } = MPosOrderContextType.Restaurant;
    }

    #endregion

    #region 合并订单相关模型

    /// <summary>
    /// 合并订单请求模型
    /// </summary>
    public class MergeOrderRequest
    {
        /// <summary>
        /// 合并来源订单ID
        /// </summary>
        public long FromOrderId { get; set; }

        /// <summary>
        /// 合并目标订单ID
        /// </summary>
        public long ToOrderId { get; set; }

        /// <summary>
        /// 源订单消费明细ID
        /// </summary>
        public long FromConsumptionId { get; set; }

        /// <summary>
        /// 目标订单消费明细ID
        /// </summary>
        public long ToConsumptionId { get; set; }
        
    }

    /// <summary>
    /// 合并订单结果模型
    /// </summary>
    public class MergeOrderResult
    {
        /// <summary>
        /// 合并是否成功
        /// </summary>
        public bool Success { get; set; }
    }

    #endregion

    #region 储值/退款相关模型

    /// <summary>
    /// 创建订单押金请求模型
    /// </summary>
    public class MPosCreateConsumptionDepositRequest
    {
        /// <summary>
        /// 消费明细ID
        /// </summary>
        public long ConsumptionId { get; set; }

        /// <summary>
        /// 储值单ID
        /// </summary>
        public long DepositOrderId { get; set; }

        /// <summary>
        /// 储值单号
        /// </summary>
        public string SerialNumber { get; set; }

        /// <summary>
        /// 支付方式名称
        /// </summary>
        public string PaymentName { get; set; }

        /// <summary>
        /// 总金额
        /// </summary>
        public decimal TotalAmount { get; set; }

        /// <summary>
        /// 剩余金额
        /// </summary>
        public decimal RemainAmount { get; set; }

        /// <summary>
        /// 客户姓名
        /// </summary>
        public string CustomerName { get; set; }

        /// <summary>
        /// 客户手机号
        /// </summary>
        public string CustomerPhone { get; set; }

        /// <summary>
        /// 押金类型
        /// </summary>
        public int DepositType { get; set; }

        /// <summary>
        /// 储值单创建时间
        /// </summary>
        public DateTime DepositCreateTime { get; set; }

        /// <summary>
        /// 订单上下文类型：KTV 还是 Restaurant
        /// 默认为 Restaurant
        /// </summary>
        public MPosOrderContextType OrderContextType { get; set; } = MPosOrderContextType.Restaurant;
    }

    /// <summary>
    /// 押金转移订单请求模型
    /// </summary>
    public class MPosDepositChangeConsumptionRequest
    {
        /// <summary>
        /// 消费明细ID
        /// </summary>
        public long ConsumptionId { get; set; }

        /// <summary>
        /// 储值单ID
        /// </summary>
        public long DepositOrderId { get; set; }

        /// <summary>
        /// 储值单号
        /// </summary>
        public string DepositSerial { get; set; }

        /// <summary>
        /// 订单押金ID
        /// </summary>
        public long ConsumptionDepositId { get; set; }

        /// <summary>
        /// 目标订单ID
        /// </summary>
        public long AimOrderId { get; set; }

        /// <summary>
        /// 订单上下文类型：KTV 还是 Restaurant
        /// 默认为 Restaurant
        /// </summary>
        public MPosOrderContextType OrderContextType { get; set; } = MPosOrderContextType.Restaurant;
    }

    /// <summary>
    /// 押金全额退款请求模型
    /// </summary>
    public class MPosDepositFullRefundRequest
    {
        /// <summary>
        /// 消费明细ID
        /// </summary>
        public long ConsumptionId { get; set; }

        /// <summary>
        /// 储值单ID
        /// </summary>
        public long DepositOrderId { get; set; }

        /// <summary>
        /// 储值单号
        /// </summary>
        public string DepositSerial { get; set; }

        /// <summary>
        /// 订单押金ID
        /// </summary>
        public long ConsumptionDepositId { get; set; }

        /// <summary>
        /// 退款金额
        /// </summary>
        public decimal RefundAmount { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        public string? Remark { get; set; }

        /// <summary>
        /// 订单上下文类型：KTV 还是 Restaurant
        /// 默认为 Restaurant
        /// </summary>
        public MPosOrderContextType OrderContextType { get; set; } = MPosOrderContextType.Restaurant;
    }

    #endregion

    #region 发票相关模型

    /// <summary>
    /// 开具发票请求模型
    /// </summary>
    public class MPosApplyInvoiceRequest
    {
        /// <summary>
        /// 消费明细ID
        /// </summary>
        public long ConsumptionId { get; set; }

        /// <summary>
        /// 发票类型
        /// </summary>
        public InvoiceType InvoiceType { get; set; }

        /// <summary>
        /// 开票金额
        /// </summary>
        public decimal InvoiceAmount { get; set; }

        /// <summary>
        /// 订单上下文类型：KTV 还是 Restaurant
        /// 默认为 Restaurant
        /// </summary>
        public MPosOrderContextType OrderContextType { get; set; } = MPosOrderContextType.Restaurant;
    }

    /// <summary>
    /// 开具发票结果模型
    /// </summary>
    public class MPosApplyInvoiceResult
    {
        /// <summary>
        /// 开票结果
        /// </summary>
        public ApplyInvoiceResultVModel InvoiceResult { get; set; }

        /// <summary>
        /// 订单处理结果（包含更新后的订单）
        /// </summary>
        public OrderLogicResult LogicResult { get; set; }

        /// <summary>
        /// 订单聚合根（异步JSON反序列化后为null，仅同线程调用时可用）
        /// 保留此属性供调用方在同线程场景使用
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        [System.Text.Json.Serialization.JsonIgnore]
        public ConsumptionLogic OrderLogic => LogicResult?.OrderLogic;
    }

    #endregion

    #region 会员卡购买相关模型

    /// <summary>
    /// 会员卡购买卡包相关模型
    /// </summary>
    public class MPosBuyCouponPackageRequest
    {
        /// <summary>
        /// 会员卡ID (member_card_id)
        /// </summary>
        public long CardId { get; set; }

        /// <summary>
        /// 卡券包ID (crm_coupon_package.Id)
        /// </summary>
        public long CouponPackageId { get; set; }

        /// <summary>
        /// 支付金额
        /// </summary>
        public decimal PayAmount { get; set; }

        /// <summary>
        /// 支付方式ID
        /// </summary>
        public long PaymentPatternId { get; set; }

        /// <summary>
        /// 支付条码 (微信/支付宝)
        /// </summary>
        public string? BarCode { get; set; }

        /// <summary>
        /// 幂等key
        /// </summary>
        public string IdempotencyKey { get; set; }
    }

    #endregion

    #region 会员卡管理相关模型

    /// <summary>
    /// 会员编辑请求
    /// </summary>
    public class MPosMemberEditRequest
    {
        /// <summary>
        /// 会员卡ID (member_card_id)
        /// </summary>
        public long CardId { get; set; }

        /// <summary>
        /// 会员ID (member_id)，用于更新会员表
        /// </summary>
        public long MemberId { get; set; }

        /// <summary>
        /// 会员姓名
        /// </summary>
        public string? MemberName { get; set; }

        /// <summary>
        /// 性别 1=男, 2=女
        /// </summary>
        public int Sex { get; set; }

        /// <summary>
        /// 生日
        /// </summary>
        public DateTime? Birthday { get; set; }

        /// <summary>
        /// 地址
        /// </summary>
        public string? Address { get; set; }

        /// <summary>
        /// 会员电话
        /// </summary>
        public string? Mobile { get; set; }

        /// <summary>
        /// 卡级别ID (member_card.member_card_level_id)
        /// </summary>
        public long CardLevelId { get; set; }

        /// <summary>
        /// 标签ID列表 (member.member_label_ids)
        /// </summary>
        public List<long>? TagIds { get; set; }

        /// <summary>
        /// 是否等级变更
        /// </summary>
        public bool IsLevelChanged { get; set; }
    }


    /// <summary>
    /// 会员编辑界面初始化数据结果
    /// </summary>
    public class MPosMemberEditInitDataResult
    {
        /// <summary>
        /// 会员卡详情
        /// </summary>
        public CardDetailVModel CardInfo { get; set; }

        /// <summary>
        /// 会员卡等级列表
        /// </summary>
        public List<DropDownResponseVModel> CardLevels { get; set; }

        /// <summary>
        /// 会员标签列表
        /// </summary>
        public List<DropDownResponseVModel> MemberTags { get; set; }
    }

    /// <summary>
    /// 会员邮送券请求模型
    /// </summary>
    public class MPosPushCouponRequest
    {
        /// <summary>
        /// 会员卡ID
        /// </summary>
        public long CardId { get; set; }

        /// <summary>
        /// 会员ID
        /// </summary>
        public long MemberId { get; set; }

        /// <summary>
        /// 邮送券列表（每种券的送出数量）
        /// </summary>
        public List<MPosPushCouponItem> Coupons { get; set; }

        /// <summary>
        /// 幂等键（唯一标识当前操作）
        /// </summary>
        public string IdempotencyKey { get; set; }
    }

    /// <summary>
    /// 单张卡券邮送信息
    /// </summary>
    public class MPosPushCouponItem
    {
        /// <summary>
        /// 卡券模板ID
        /// </summary>
        public long CouponTemplateId { get; set; }

        /// <summary>
        /// 卡券模板名称
        /// </summary>
        public string CouponTemplateName { get; set; }

        /// <summary>
        /// 邮送数量
        /// </summary>
        public int GiveCount { get; set; }
    }

    /// <summary>
    /// 获取卡券模板可用列表请求模型
    /// </summary>
    public class MPosGetCouponTemplatesRequest
    {
        /// <summary>
        /// 模板名称（模糊搜索）
        /// </summary>
        public string? Name { get; set; }

        /// <summary>
        /// 模板类型（CouponTypeEnum 枚举，需不为 MemberWare）
        /// </summary>
        public int CouponType { get; set; }
    }

    /// <summary>
    /// 会员卡卡券列表结果
    /// </summary>
    public class MPosMemberCouponListResult
    {
        /// <summary>
        /// 可用卡券列表
        /// </summary>
        public List<MemberCouponListResponse> ValidCoupons { get; set; } = new();

        /// <summary>
        /// 不可用卡券列表
        /// </summary>
        public List<MemberCouponListResponse> InvalidCoupons { get; set; } = new();
    }

    /// <summary>
    /// 储值卡订单分页请求模型
    /// </summary>
    public class MPosMemberPageRequest
    {
        /// <summary>
        /// 会员卡ID
        /// </summary>
        public long CardId { get; set; }

        /// <summary>
        /// 会员ID
        /// </summary>
        public long MemberId { get; set; }

        /// <summary>
        /// 查询开始时间
        /// </summary>
        public DateTime? BeginTime { get; set; }

        /// <summary>
        /// 查询结束时间
        /// </summary>
        public DateTime? EndTime { get; set; }

        /// <summary>
        /// 状态筛选 0：全部 1：未结款 2：已结款
        /// </summary>
        public int? StatusFilter { get; set; }

        /// <summary>
        /// 业务类型筛选 0：全部 1：充值 2：消费 3：退款
        /// </summary>
        public int? BusinessTypeFilter { get; set; }

        /// <summary>
        /// 手机号搜索（由 MPosApiController 转换）
        /// vip2：按 member_id 搜索，当手机查会员无结果时为空集合
        /// vip1/无 CardVersion：按 mobile 模糊搜索，vip1 与 vip2 均无结果时为空集合
        /// </summary>
        public string? Mobile { get; set; }

        /// <summary>
        /// 页码
        /// </summary>
        public int PageNum { get; set; } = 1;

        /// <summary>
        /// 每页条数
        /// </summary>
        public int PageSize { get; set; } = 20;
    }

    /// <summary>
    /// 储值卡流水流水分页请求模型
    /// </summary>
    public class MPosMemberFlowPageRequest
    {
        /// <summary>
        /// 会员卡ID
        /// </summary>
        public long CardId { get; set; }

        /// <summary>
        /// 查询开始时间
        /// </summary>
        public DateTime? BeginTime { get; set; }

        /// <summary>
        /// 查询结束时间
        /// </summary>
        public DateTime? EndTime { get; set; }

        /// <summary>
        /// 业务类型筛选 0：全部 1：充值 2：消费 3：退款 4：赠送
        /// </summary>
        public int? BusinessTypeFilter { get; set; }

        /// <summary>
        /// 页码
        /// </summary>
        public int PageNum { get; set; } = 1;

        /// <summary>
        /// 每页条数
        /// </summary>
        public int PageSize { get; set; } = 10;
    }

    /// <summary>
    /// MPos会员卡充值-升级页请求模型
    /// </summary>
    public class MPosMemberRechargeRequest
    {
        /// <summary>
        /// 幂等key
        /// </summary>
        public string IdempotencyKey { get; set; }

        /// <summary>
        /// 会员卡ID
        /// </summary>
        public long CardId { get; set; }

        /// <summary>
        /// 充值金额
        /// </summary>
        public decimal Amount { get; set; }

        /// <summary>
        /// 支付方式ID
        /// 对于微信／支付宝条码付，此时应从条码判断支付方式并且实时更新数据库此支付绑定pos端ID后读取支付方式表列表进行非常特殊处理
        /// </summary>
        public long PaymentPatternId { get; set; }

        /// <summary>
        /// 支付条码
        /// </summary>
        public string? BarCode { get; set; }

        /// <summary>
        /// 活动ID
        /// </summary>
        public long ActivityId { get; set; }

        /// <summary>
        /// 点击赠送活动位置ID
        /// </summary>
        public long TapPositionId { get; set; }

        /// <summary>
        /// 赠卷选项ID
        /// </summary>
        public List<MPosCardRechargeGiveModel> GiveList { get; set; }

        /// <summary>
        /// 是否计算充值赠送
        /// </summary>
        public bool IsNoGift { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        public string? Remark { get; set; }

        /// <summary>
        /// 是否免费充值
        /// </summary>
        public bool IsFreeRecharge { get; set; }

        /// <summary>
        /// 赠送总余额
        /// </summary>
        public decimal GiftAmount { get; set; }

        /// <summary>
        /// 赠送总积分
        /// </summary>
        public decimal GiftScore { get; set; }

        /// <summary>
        /// 赠送内容是否被修改
        /// </summary>
        public bool IsGiftModified { get; set; }

        /// <summary>
        /// 下一步类型 1：在线支付 2：离线支付
        /// </summary>
        public int NextType { get; set; } = 1;
    }

    /// <summary>
    /// 卡充值赠送
    /// </summary>
    public class MPosCardRechargeGiveModel
    {
        /// <summary>
        /// 赠送类型 1、余额 2、积分 3、折扣 4、卡券
        /// </summary>
        public RechargeGiveType GiveType { get; set; }

        /// <summary>
        /// 关联Id（卡券时指CrmCouponTemplateId）
        /// </summary>
        public long RelId { get; set; }

        /// <summary>
        /// 赠送数量
        /// </summary>
        public decimal GiveCount { get; set; }
    }

    #endregion

    #region 订单相关模型

    /// <summary>
    /// 从已结单重算请求参数
    /// </summary>
    public class MPosReSettleRequest
    {
        /// <summary>
        /// 消费明细ID
        /// </summary>
        public long ConsumptionId { get; set; }

        /// <summary>
        /// 反结账原因ID
        /// </summary>
        public long ReasonId { get; set; }

        /// <summary>
        /// 反结账原因名称
        /// </summary>
        public string? ReasonName { get; set; }

        /// <summary>
        /// 是否跨日反结账
        /// </summary>
        public bool IsCrossDayReSettle { get; set; }

        /// <summary>
        /// 订单上下文类型：KTV 还是 Restaurant
        /// 默认为 Restaurant
        /// </summary>
        public MPosOrderContextType OrderContextType { get; set; } = MPosOrderContextType.Restaurant;
    }

    /// <summary>
    /// 从已结单重算响应结果
    /// </summary>
    public class MPosReSettleResult
    {
        /// <summary>
        /// 重算是否成功
        /// </summary>
        public bool Success { get; set; }

        /// <summary>
        /// 错误信息
        /// </summary>
        public string? ErrorMessage { get; set; }
    }

    /// <summary>
    /// 退货请求参数
    /// </summary>
    public class MPosReturnOrderRequest
    {
        /// <summary>
        /// 消费明细ID
        /// </summary>
        public long ConsumptionId { get; set; }

        /// <summary>
        /// 退货原因ID
        /// </summary>
        public long ReasonId { get; set; }

        /// <summary>
        /// 退货原因名称
        /// </summary>
        public string? ReasonName { get; set; }

        /// <summary>
        /// 是否打印厨打
        /// </summary>
        public bool PrintKitBill { get; set; }

        /// <summary>
        /// 订单上下文类型：KTV 还是 Restaurant
        /// 默认为 Restaurant
        /// </summary>
        public MPosOrderContextType OrderContextType { get; set; } = MPosOrderContextType.Restaurant;
    }

    /// <summary>
    /// 退货响应结果
    /// </summary>
    public class MPosReturnOrderResult
    {
        /// <summary>
        /// 退货是否成功
        /// </summary>
        public bool Success { get; set; }

        /// <summary>
        /// 错误信息
        /// </summary>
        public string? ErrorMessage { get; set; }

    }

    #endregion
    #region 账单相关
    /// <summary>
    /// 结账支付请求模型
    /// </summary>
    /// 
    public class MPosSettlePayRequest
    {
        /// <summary>
        /// 消费明细ID
        /// </summary>
        public long ConsumptionId { get; set; }

        /// <summary>
        /// 支付方式ID
        /// </summary>
        public long PaymentPatternId { get; set; }

        /// <summary>
        /// 支付金额
        /// </summary>
        public decimal Amount { get; set; }

        /// <summary>
        /// 支付备注
        /// </summary>
        public string? Remark { get; set; }

        /// <summary>
        /// 会员卡ID（会员支付使用）
        /// </summary>
        public long? CardId { get; set; }

        /// <summary>
        /// 使用积分数量
        /// </summary>
        public decimal UsedScore { get; set; }

        /// <summary>
        /// 会员卡密码
        /// </summary>
        public string? CardPassword { get; set; }

        /// <summary>
        /// 自定义支付备注（用于电子支付补充说明）
        /// </summary>
        public string? CustomPayRemark { get; set; }

        /// <summary>
        /// 挂账客户ID（挂账支付使用）
        /// </summary>
        public long? CreditorId { get; set; }

        /// <summary>
        /// 挂账人姓名
        /// </summary>
        public string? CreditorName { get; set; }

        /// <summary>
        /// 挂账人手机号
        /// </summary>
        public string? CreditorPhone { get; set; }

        /// <summary>
        /// 订单押金ID（押金支付使用）
        /// </summary>
        public long? ConsumptionDepositId { get; set; }

        /// <summary>
        /// 券信息JSON（现场券支付使用）
        /// </summary>
        public string? CouponInfoJson { get; set; }

        /// <summary>
        /// 使用券数量
        /// </summary>
        public int? UsedCouponNum { get; set; }

        /// <summary>
        /// 本地礼品卡校验（JSON字符串）
        /// 格式：[{"CardCode":"卡号","Amount":100},...]
        /// 为空时表示不是本地礼品卡支付
        /// </summary>
        public string? GiftCardJson { get; set; }

        /// <summary>
        /// GiftCardCheckBalance接口插入ThirdPartyRequest表的记录ID
        /// 用于GiftCardConsume时唯一匹配验证记录，防止不同请求误用相同验证结果
        /// </summary>
        public string? VerifyRequestId { get; set; }

        /// <summary>
        /// 领克特会员清空促销活动IDs
        /// </summary>
        public List<long>? ClearPromoActivityIds { get; set; }

        /// <summary>
        /// 是否打印结账单
        /// </summary>
        public bool PrintSettleBill { get; set; } = false;

        /// <summary>
        /// 订单上下文类型：KTV 还是 Restaurant
        /// 默认为 Restaurant
        /// </summary>
        public MPosOrderContextType OrderContextType { get; set; } = MPosOrderContextType.Restaurant;

    }

    /// <summary>
    /// 结账支付响应结果
    /// </summary>
    public class MPosSettlePayResult
    {
        /// <summary>
        /// 订单处理结果（包含更新后的订单）
        /// </summary>
        public OrderLogicResult? OrderLogic { get; set; }

        /// <summary>
        /// 支付是否成功
        /// </summary>
        public bool Success { get; set; }

        /// <summary>
        /// 错误信息
        /// </summary>
        public string? ErrorMessage { get; set; }

        /// <summary>
        /// 支付记录ID（用于撤销支付）
        /// </summary>
        public long PayInfoId { get; set; }

        /// <summary>
        /// 实际支付金额
        /// </summary>
        public decimal PaidAmount { get; set; }

        /// <summary>
        /// 剩余应付金额
        /// </summary>
        public decimal RemainingObligationAmount { get; set; }
    }

    #region 押金相关模型

    /// <summary>
    /// 创建订单押金并支付请求模型
    /// </summary>
    public class MPosDepositPayWithCreateRequest
    {
        /// <summary>
        /// 消费明细ID
        /// </summary>
        public long ConsumptionId { get; set; }

        /// <summary>
        /// 消费单号
        /// </summary>
        public string ConsumptionSerialNumber { get; set; }

        /// <summary>
        /// 支付方式ID
        /// </summary>
        public long PaymentPatternId { get; set; }

        /// <summary>
        /// 是否打印结账单
        /// </summary>
        public bool PrintSettleBill { get; set; }

        /// <summary>
        /// 储值单ID
        /// </summary>
        public long DepositOrderId { get; set; }

        /// <summary>
        /// 储值单号
        /// </summary>
        public string DepositSerial { get; set; }

        /// <summary>
        /// 客户姓名
        /// </summary>
        public string CustomerName { get; set; }

        /// <summary>
        /// 客户手机号
        /// </summary>
        public string CustomerPhone { get; set; }

        /// <summary>
        /// 押金类型
        /// </summary>
        public int DepositType { get; set; }

        /// <summary>
        /// 支付方式名称
        /// </summary>
        public string PaymentName { get; set; }

        /// <summary>
        /// 剩余金额
        /// </summary>
        public decimal RemainAmount { get; set; }

        /// <summary>
        /// 储值单创建时间
        /// </summary>
        public DateTime DepositCreateTime { get; set; }

        /// <summary>
        /// 订单上下文类型：KTV 还是 Restaurant
        /// 默认为 Restaurant
        /// </summary>
        public MPosOrderContextType OrderContextType { get; set; } = MPosOrderContextType.Restaurant;
    }

    #endregion

    /// <summary>
    /// 撤销支付请求
    /// </summary>
    public class MPosRevokePayRequest
    {
        /// <summary>
        /// 消费明细ID
        /// </summary>
        public long ConsumptionId { get; set; }

        /// <summary>
        /// 支付记录ID
        /// </summary>
        public long PayId { get; set; }

        /// <summary>
        /// 需要撤销的团购券核销明细列表
        /// </summary>
        public List<GroupCouponVerfityDetailVModel>? RevokeCouponCodes { get; set; }

        /// <summary>
        /// 订单上下文类型：KTV 还是 Restaurant
        /// 默认为 Restaurant
        /// </summary>
        public MPosOrderContextType OrderContextType { get; set; } = MPosOrderContextType.Restaurant;

    }

    /// <summary>
    /// 撤销支付结果
    /// </summary>
    public class MPosRevokePayResult
    {
        /// <summary>
        /// 订单处理结果（包含更新后的订单）
        /// </summary>
        public OrderLogicResult OrderLogic { get; set; }

        /// <summary>
        /// 撤销是否成功
        /// </summary>
        public bool Success { get; set; }
        

        /// <summary>
        /// 错误信息
        /// </summary>
        public string? ErrorMessage { get; set; }
    }

    /// <summary>
    /// 清账请求参数
    /// </summary>
    public class MPosCheckoutRequest
    {
        /// <summary>
        /// 消费明细ID
        /// </summary>
        public long ConsumptionId { get; set; }

        /// <summary>
        /// 溢出退款金额 key = payInfoId, value = 退款金额
        /// 当应付不足、需要从已有支付中退款时使用
        /// </summary>
        public Dictionary<long, decimal>? OverflowRefundAmounts { get; set; }

        /// <summary>
        /// 是否打印结账单
        /// </summary>
        public bool PrintSettleBill { get; set; } = false;

        /// <summary>
        /// 订单上下文类型：KTV 还是 Restaurant
        /// 默认为 Restaurant
        /// </summary>
        public MPosOrderContextType OrderContextType { get; set; } = MPosOrderContextType.Restaurant;
    }

    /// <summary>
    /// 清账响应结果
    /// </summary>
    public class MPosCheckoutResult
    {
        /// <summary>
        /// 操作是否成功
        /// </summary>
        public bool Success { get; set; }

        /// <summary>
        /// 错误信息
        /// </summary>
        public string? ErrorMessage { get; set; }
    }

    /// <summary>
    /// 支付促销冲突检测结果
    /// </summary>
    public class MPosPayPromoConflictResult
    {
        /// <summary>
        /// 是否存在冲突
        /// </summary>
        public bool HasConflict { get; set; }

        /// <summary>
        /// 冲突促销名称列表
        /// </summary>
        public List<string> ConflictPromoNames { get; set; } = [];

        /// <summary>
        /// 冲突促销ID列表
        /// </summary>
        public List<long> ConflictPromoIds { get; set; } = [];
    }

    /// <summary>
    /// 是否可以用会员卡余额请求
    /// </summary>
    public class MPosCanUseBalanceRequest
    {
        /// <summary>
        /// 消费明细订单ID
        /// </summary>
        public long ConsumptionId { get; set; }

        /// <summary>
        /// 会员卡ID
        /// </summary>
        public long CardId { get; set; }

        /// <summary>
        /// 支付金额
        /// </summary>
        public decimal PayAmount { get; set; }

        /// <summary>
        /// 消费金额
        /// </summary>
        public decimal ConsumeAmount { get; set; }

        /// <summary>
        /// 不允许储值卡支付的菜品总金额
        /// </summary>
        public decimal NotAllowCardPayDishAmount { get; set; }

        /// <summary>
        /// 是否使用用户储值卡支付单次上限
        /// true: 使用订单的UseCardLimit字段
        /// false: 使用MemberCard的CardPayMax字段（默认）
        /// </summary>
        public bool UseOrderCardLimit { get; set; }

        /// <summary>
        /// 订单上下文类型：KTV 还是 Restaurant
        /// 默认为 Restaurant
        /// </summary>
        public MPosOrderContextType OrderContextType { get; set; } = MPosOrderContextType.Restaurant;
    }

    /// <summary>
    /// 检查会员卡余额支付请求
    /// </summary>
    public class MPosCheckMemberCardPayRequest
    {
        /// <summary>
        /// 消费明细订单ID
        /// </summary>
        public long ConsumptionId { get; set; }

        /// <summary>
        /// 支付金额
        /// </summary>
        public decimal PayAmount { get; set; }

        /// <summary>
        /// 订单上下文类型
        /// </summary>
        public MPosOrderContextType OrderContextType { get; set; } = MPosOrderContextType.Restaurant;
    }

    /// <summary>
    /// 检查会员卡余额支付结果
    /// </summary>
    public class MPosCheckMemberCardPayResult
    {
        /// <summary>
        /// 是否需要校验会员卡密码
        /// </summary>
        public bool NeedCheckPassword { get; set; }

        /// <summary>
        /// 是否免金额支付会员卡
        /// </summary>
        public bool IsFreeCheckAmountPay { get; set; }

        /// <summary>
        /// 强制校验会员密码（后台设置 is_force_check_member_pwd=2 时为 true，
        /// 无论金额支付还是赠送都必须校验密码）
        /// </summary>
        public bool ForceCheckMemberPwd { get; set; }
    }

    /// <summary>
    /// 查询并保存会员卡卡券请求
    /// </summary>
    public class MPosQueryAndSaveCouponsRequest
    {
        /// <summary>
        /// 消费明细订单ID
        /// </summary>
        public long ConsumptionId { get; set; }

        /// <summary>
        /// 会员ID
        /// </summary>
        public long MemberId { get; set; }

        /// <summary>
        /// 已使用的卡券ID列表（默认传null）
        /// </summary>
        public List<long>? UsedCouponIds { get; set; }

        /// <summary>
        /// 订单上下文类型
        /// </summary>
        public MPosOrderContextType OrderContextType { get; set; } = MPosOrderContextType.Restaurant;
    }

    /// <summary>
    /// 会员卡券核销请求 - 用于在支付之前计算优惠额
    /// </summary>
    public class MPosUseCouponsRequest
    {
        /// <summary>
        /// 文档ID
        /// </summary>
        public long ConsumptionId { get; set; }

        /// <summary>
        /// 卡券核销列表
        /// </summary>
        public string CouponsJson { get; set; }

        /// <summary>
        /// 订单上下文类型：KTV 还是 Restaurant
        /// 默认为 Restaurant
        /// </summary>
        public MPosOrderContextType OrderContextType { get; set; } = MPosOrderContextType.Restaurant;
    }

    /// <summary>
    /// 反结账退款金额准备请求
    /// </summary>
    public class MPosRefundPrepareAmountRequest
    {
        /// <summary>
        /// 消费明细订单ID
        /// </summary>
        public long ConsumptionId { get; set; }

        /// <summary>
        /// 退款金额
        /// </summary>
        public decimal RefundAmount { get; set; }

        /// <summary>
        /// 订单上下文类型：KTV 还是 Restaurant
        /// 默认为 Restaurant
        /// </summary>
        public MPosOrderContextType OrderContextType { get; set; } = MPosOrderContextType.Restaurant;
    }

    /// <summary>
    /// 快餐反结账退款金额准备请求
    /// </summary>
    public class MPosSnackRefundPrepareAmountRequest
    {
        /// <summary>
        /// 快餐结款上下文ID
        /// </summary>
        public long ConsumptionId { get; set; }

        /// <summary>
        /// 退款总金额
        /// </summary>
        public decimal RefundAmount { get; set; }

        /// <summary>
        /// 订单上下文类型
        /// </summary>
        public MPosOrderContextType OrderContextType { get; set; } = MPosOrderContextType.Restaurant;

        /// <summary>
        /// 分逐笔退款映射（预留字段；当前阶段暂不强制校验，以保证兼容）
        /// key: 支付ID(PayInfoId)，value: 该支付退款金额
        /// </summary>
        public Dictionary<long, decimal> RefundPayMaps { get; set; } = new();
    }

    /// <summary>
    /// 押金退款请求
    /// 支持多条押金退款及剩余金额充值
    /// </summary>
    public class MPosDepositRefundRequest
    {
        /// <summary>
        /// 消费明细ID
        /// </summary>
        public long ConsumptionId { get; set; }

        /// <summary>
        /// 订单上下文类型
        /// </summary>
        public MPosOrderContextType OrderContextType { get; set; } = MPosOrderContextType.Restaurant;

        /// <summary>
        /// 退押金条目列表
        /// </summary>
        public List<MPosDepositRefundItem> Items { get; set; } = [];
    }

    /// <summary>
    /// 单条押金退款条目
    /// </summary>
    public class MPosDepositRefundItem
    {
        /// <summary>
        /// 关联的订单押金ID（consumption_deposit_id）
        /// </summary>
        public long BusinessId { get; set; }

        /// <summary>
        /// 押金单号（POSW前缀）
        /// </summary>
        public string? DepositSerial { get; set; }

        /// <summary>
        /// 消费押金ID
        /// </summary>
        public long ConsumptionDepositId { get; set; }

        /// <summary>
        /// 退款金额
        /// </summary>
        public decimal RefundAmount { get; set; }

        /// <summary>
        /// 储值到会员卡余额的金额（剩余部分）
        /// </summary>
        public decimal BalanceAmount { get; set; }
    }

    /// <summary>
    /// 押金退款响应（含潜在错误信息）
    /// </summary>
    public class MPosDepositRefundResponse
    {
        /// <summary>
        /// 订单处理结果
        /// </summary>
        public OrderLogicResult? OrderLogic { get; set; }

        /// <summary>
        /// 处理过程中的错误信息（非致命）
        /// </summary>
        public List<string> Errors { get; set; } = [];
    }

    #endregion

    #region 取餐叫号相关模型

    /// <summary>
    /// 取餐叫号列表请求
    /// </summary>
    public class MposTakeNumberListRequest
    {
        /// <summary>
        /// 查询日期
        /// </summary>
        public DateTime BusinessDate { get; set; }

        /// <summary>
        /// Sort direction flag for the call number list. It defaults to false when the request
        /// omits it.
        /// </summary>
        public bool IsAsc { get; set; }

        /// <summary>
        /// 点单来源
        /// </summary>
        public int? Source { get; set; }

        /// <summary>
        /// 取餐类型
        /// </summary>
        public int? TakeMeelType { get; set; }

        /// <summary>
        /// 搜索号码
        /// </summary>
        public string? SearchNumber { get; set; }

        /// <summary>
        /// 取餐状态列表
        /// </summary>
        public List<int> TakeMeelStatusItems { get; set; } = [];

        /// <summary>
        /// 页码
        /// </summary>
        public int PageNum { get; set; } = 1;

        /// <summary>
        /// 每页数量
        /// </summary>
        public int PageSize { get; set; } = 20;
    }

    /// <summary>
    /// 取餐叫号列表响应
    /// </summary>
    public class MposTakeNumberListResult
    {
        /// <summary>
        /// 订单列表
        /// </summary>
        public List<TakeNumberViewModel> Orders { get; set; } = [];

        /// <summary>
        /// 非出餐完成、未取消的叫号总条数
        /// </summary>
        public int TotalCount { get; set; }
    }

    /// <summary>
    /// 叫号请求
    /// </summary>
    public class MposCallNumberRequest
    {
        /// <summary>
        /// Record Id of the call number entry. It is used together with SnackTakeNumber, as in
        /// MposBatchCallNumberItem.
        /// </summary>
        public long Id { get; set; }

        /// <summary>
        /// 快餐取餐号（查询/语音匹配 consumption.snack_take_number，非取餐管理号码 call_number）
        /// </summary>
        public string SnackTakeNumber { get; set; } = string.Empty;

        /// <summary>
        /// Plain int with no enum attached, so any value is accepted here and an omitted value
        /// arrives as 0.
        /// </summary>
        public int CallNumberType { get; set; }
        /// <summary>
        /// Initialized to an empty string, so a request without Content gives "" rather than null.
        /// </summary>
        public string Content { get; set; } = string.Empty;
    }

    /// <summary>
    /// 叫号响应
    /// </summary>
    public class MposCallNumberResult
    {
        /// <summary>
        /// 叫号次数
        /// </summary>
        public int CallNumberTimes { get; set; }
    }

    /// <summary>
    /// 已出餐请求
    /// </summary>
    public class MposTakeMeelRequest
    {
        /// <summary>
        /// Record Id of the entry to mark as served. TakeMeelType below uses 1 for in-store and 2
        /// for delivery.
        /// </summary>
        public long Id { get; set; }

        /// <summary>
        /// 取餐类型（1：到店；2：外送）
        /// </summary>
        public int TakeMeelType { get; set; }
    }

    /// <summary>
    /// 取消请求
    /// </summary>
    public class MposTakeMeelCancelRequest
    {
        /// <summary>
        /// Record Id of the entry to cancel. An omitted value deserializes as 0.
        /// </summary>
        public long Id { get; set; }
    }

    /// <summary>
    /// 批量叫号单项（一笔订单可多条取餐号时 Id 与 SnackTakeNumber 配对）
    /// </summary>
    public class MposBatchCallNumberItem
    {
        /// <summary>
        /// Record Id, paired one to one with SnackTakeNumber. An order that has several take
        /// numbers sends one item per number, so the same Id can appear more than once in a batch.
        /// </summary>
        public long Id { get; set; }

        /// <summary>
        /// 快餐取餐号（POSB 等，与 consumption.snack_take_number 一致）
        /// </summary>
        public string SnackTakeNumber { get; set; } = string.Empty;
    }

    /// <summary>
    /// 批量叫号请求
    /// </summary>
    public class MposBatchCallNumberRequest
    {
        /// <summary>
        /// Applies to every item in Items. The batch carries one call type and one Content, not a
        /// separate one per item.
        /// </summary>
        public int CallNumberType { get; set; }
        /// <summary>
        /// Defaults to an empty list, never null, so a request without items still deserializes and
        /// simply holds nothing to call.
        /// </summary>
        public List<MposBatchCallNumberItem> Items { get; set; } = [];
        /// <summary>
        /// Shared by all items. An omitted value gives "" rather than null.
        /// </summary>
        public string Content { get; set; } = string.Empty;
    }

    /// <summary>
    /// 批量已出餐请求
    /// </summary>
    public class MposBatchTakeMeelRequest
    {
        /// <summary>
        /// One take type for every Id in the batch, using the same codes as
        /// MposTakeMeelRequest.TakeMeelType.
        /// </summary>
        public int TakeMeelType { get; set; }
        /// <summary>
        /// Defaults to an empty list, so an omitted Ids field gives zero entries instead of null.
        /// </summary>
        public List<long> Ids { get; set; } = [];
    }

    /// <summary>
    /// 号码搜索请求
    /// </summary>
    public class MposTakeNumberSearchRequest
    {
        /// <summary>
        /// An omitted value gives an empty string rather than null.
        /// </summary>
        public string SearchNumber { get; set; } = string.Empty;
        /// <summary>
        /// Caps the number of matches returned. It is 20 unless the caller overrides it.
        /// </summary>
        public int Limit { get; set; } = 20;
    }

    /// <summary>
    /// 号码搜索响应
    /// </summary>
    public class MposTakeNumberSearchResult
    {
        /// <summary>
        /// Starts as an empty list, so a search with no matches returns an empty collection rather
        /// than null.
        /// </summary>
        public List<TakeNumberViewModel> Orders { get; set; } = [];
    }

    #endregion

    #region 生产看板相关模型

    /// <summary>
    /// 生产看板列表请求
    /// </summary>
    public class MposInProductionListRequest
    {
        /// <summary>
        /// 查询日期
        /// </summary>
        public DateTime BusinessDate { get; set; }
    }

    /// <summary>
    /// 生产看板列表响应
    /// </summary>
    public class MposInProductionListResult
    {
        /// <summary>
        /// 已出状态且未出餐完成的叫号总条数
        /// </summary>
        public int InProductionCount { get; set; }

        /// <summary>
        /// 已出状态且未出餐完成的叫号总份数（下单数量合计）
        /// </summary>
        public int DishQuantity { get; set; }

        /// <summary>
        /// 等待时间（最新已出时间到当前的分钟数）
        /// </summary>
        public int WaitingMinutes { get; set; }

        /// <summary>
        /// 快餐格口营业名
        /// </summary>
        public string UnitName { get; set; } = string.Empty;
    }
    #endregion

    #region 设置测试单
    /// <summary>
    /// 设置/取消测试单请求模型
    /// </summary>
    public class MPosToggleTestRequest
    {
        /// <summary>
        /// 消费明细ID
        /// </summary>
        public long ConsumptionId { get; set; }

        /// <summary>
        /// 目标状态：true=设为测试单，false=取消测试单
        /// </summary>
        public bool IsTest { get; set; }
    }

    /// <summary>
    /// 设置/取消测试单响应模型
    /// </summary>
    public class MPosToggleTestResult
    {
        /// <summary>
        /// 操作是否成功
        /// </summary>
        public bool Success { get; set; }

        /// <summary>
        /// 错误信息
        /// </summary>
        public string? ErrorMessage { get; set; }

        /// <summary>
        /// 订单处理结果（包含更新后的订单）
        /// </summary>
        public OrderLogicResult LogicResult { get; set; }

        /// <summary>
        /// Ignored by both Newtonsoft.Json and System.Text.Json, because the model can pass through
        /// either serializer and each reads only its own attribute. Removing one of them lets that
        /// serializer try to write the whole order aggregate. The value is read through
        /// LogicResult, so it is null whenever LogicResult is null. It mirrors the OrderLogic
        /// property on MPosApplyInvoiceResult.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        [System.Text.Json.Serialization.JsonIgnore]
        public ConsumptionLogic OrderLogic => LogicResult?.OrderLogic;
    }

    #endregion

    #region 储值支付扣减相关模型

    /// <summary>
    /// 使用储值单支付订单请求模型
    /// </summary>
    public class MPosUseDepositRequest
    {
        /// <summary>
        /// 消费明细ID
        /// </summary>
        public long ConsumptionId { get; set; }

        /// <summary>
        /// 支付订单ID
        /// </summary>
        public long DepositOrderId { get; set; }

        /// <summary>
        /// 预存款单号
        /// </summary>
        public string DepositSerial { get; set; }

        /// <summary>
        /// 消费预存款单ID
        /// </summary>
        public long ConsumptionDepositId { get; set; }

        /// <summary>
        /// 支付金额
        /// </summary>
        public decimal Amount { get; set; }

        /// <summary>
        /// 订单上下文类型：KTV 还是 Restaurant
        /// 默认为 Restaurant
        /// </summary>
        public MPosOrderContextType OrderContextType { get; set; } = MPosOrderContextType.Restaurant;
    }
    #endregion

    #region 必点菜相关模型

    /// <summary>
    /// 更新必点菜检查状态请求
    /// </summary>
    public class UpdateHasCheckMustDishStatusRequest
    {
        /// <summary>
        /// 消费明细ID
        /// </summary>
        public long ConsumptionId { get; set; }

        /// <summary>
        /// 订单上下文类型：KTV 还是 Restaurant
        /// 默认为 Restaurant
        /// </summary>
        public MPosOrderContextType OrderContextType { get; set; } = MPosOrderContextType.Restaurant;
    }

    #endregion

    #region 使用临时菜相关
    /// <summary>
    /// 订单单据操作事件参数（新增菜品、退菜等单据操作）
    /// </summary>
    public class OrderOperationEventArg
    {
        /// <summary>
        /// 事件类型
        /// </summary>
        public OrderOperationEventType EventType { get; set; }

        /// <summary>
        /// 事件参数
        /// </summary>
        public object Arg { get; set; }
    }

    /// <summary>
    /// 菜品操作事件参数（修改菜品等非单据操作）
    /// </summary>
    public class DishOperationEventArg
    {
        /// <summary>
        /// 菜品操作类型
        /// </summary>
        public DishOperationType EventType { get; set; }

        /// <summary>
        /// 事件参数
        /// </summary>
        public object Arg { get; set; }
    }

    #endregion

    #region 扫码开台/选择已有订单相关模型

    /// <summary>
    /// 扫码开台结果
    /// </summary>
    public class OpenTableResult
    {
        /// <summary>
        /// 新建订单ID
        /// </summary>
        public long OrderId { get; set; }

        /// <summary>
        /// 新建订单的消费明细ID
        /// </summary>
        public long ConsumptionId { get; set; }
    }

    /// <summary>
    /// 开台弹窗结果（包含操作类型和可能的新订单信息）
    /// </summary>
    public class OpenTablePopupResult
    {
        /// <summary>
        /// 加挂订单信息（OpenSign=2 继续点单时有值）
        /// </summary>
        public AddOrderVModel? AddOrder { get; set; }

        /// <summary>
        /// 操作完成后是否需要额外动作（需要选人弹窗等场景回传）
        /// </summary>
        public OpenTableAfterAction? AfterAction { get; set; }
    }

    #endregion

    #region 准备值请求

    /// <summary>
    /// 获取储值单可用余额（押金支付前查询用）
    /// 对应 NestJS GET deposit/prepare-amount/:consumptionId
    /// </summary>
    public class PrepareAmountRequest
    {
        /// <summary>
        /// 消费明细ID
        /// </summary>
        public long ConsumptionId { get; set; }

        /// <summary>
        /// 开台金额（POWER 降级计算用）
        /// </summary>
        public decimal Amount { get; set; }

        /// <summary>
        /// 开台人数（KTV 降级计算用）
        /// </summary>
        public int PeopleNum { get; set; }

        /// <summary>
        /// 押金类型：1=房费 2=POWER
        /// </summary>
        public int DepositType { get; set; }

        /// <summary>
        /// 支付定价ID
        /// </summary>
        public long PaymentPatternId { get; set; }

        /// <summary>
        /// 支付条码（微信/支付宝，用于区分 Weixin vs ZFB）
        /// </summary>
        public string? BarCode { get; set; }

        /// <summary>
        /// 重支付时需扣除的原支付ID（无ID时为全新支付，有ID时需合并查询）
        /// </summary>
        public long? PaidPayInfoId { get; set; }

        /// <summary>
        /// 订单上下文类型：KTV 还是 Restaurant
        /// 默认为 Restaurant
        /// </summary>
        public MPosOrderContextType OrderContextType { get; set; } = MPosOrderContextType.Restaurant;
    }

    /// <summary>
    /// 预订开台页面生命周期请求（进入/离开/取消时调用，维护 _RouterType 状态）
    /// 对应 Web端 bus_bookingorder 表的字段
    /// </summary>
    public class BookOpenTablePrepareRequest
    {
        /// <summary>
        /// 预订订单ID（bookingorder 表 Id）
        /// </summary>
        public long BookingOrderId { get; set; }
    }

    /// <summary>
    /// 预订开台页面生命周期响应
    /// </summary>
    public class BookOpenTablePrepareResult
    {
        /// <summary>
        /// 预订订单ID（bookingorder 表 Id）
        /// </summary>
        public long BookingOrderId { get; set; }

        /// <summary>
        /// 预订台桌数量
        /// </summary>
        public int BookingTableCount { get; set; }

        /// <summary>
        /// 是否已选择超时上限（用于快捷菜单取消按钮可用性）
        /// </summary>
        public bool IsSelectTable { get; set; }

        /// <summary>
        /// 当前已选台桌ID列表（用于超时弹窗预填）
        /// </summary>
        public List<long> TableIds { get; set; }

        /// <summary>
        /// 当前已选台桌数量（即 TableIds.Count）
        /// </summary>
        public int NeedSelectCount { get; set; }

        /// <summary>
        /// 被已选台桌占用的台桌名称列表
        /// </summary>
        public List<string> OccupiedTableNames { get; set; }
    }

    #endregion
}
