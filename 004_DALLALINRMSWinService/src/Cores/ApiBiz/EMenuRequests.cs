using DALLALIN.RMS.BusinessLogicCommon.Enums;
using Role = DALLALIN.RMS.BusinessLogicCommon.Enums.Role;
using DALLALIN.RMS.Models.Entitys;
using System.Collections.Generic;

namespace DALLALIN.RMS.WinService.Cores.ApiBiz;
/// <summary>
/// Holds the request bodies the tablet menu clients post; each nested class is one endpoint's
/// input.
/// </summary>
public sealed class EMenuRequests
{
  public class LongIdsRequest
  {
    /// <summary>
    /// Nullable, so an absent list and an empty list are two different inputs for the handler.
    /// </summary>
    public List<long>? Ids { get; set; }
  }
  public class LongIdRequest
  {
    public long Id { get; set; }
  }

  /// <summary>
  /// Carries the password in plain text in the request body.
  /// </summary>
  public class PadUserLoginRequest
  {
    /// <summary>
    /// 登录名
    /// </summary>
    public string LoginName { get; set; }
    /// <summary>
    /// 密码
    /// </summary>
    public string Password { get; set; }
  }
  /// <summary>
  /// 修改台位
  /// </summary>
  public class PadModifyTableRequest
  {
    /// <summary>
    /// 订单ID
    /// </summary>
    public long orderId { get; set; }
    /// <summary>
    /// 就餐人数
    /// </summary>
    public int peopleNum { get; set; }
    /// <summary>
    /// 授权
    /// </summary>
    public int userId { get; set; }
    /// <summary>
    /// 营业时间
    /// </summary>
    public long businessTimeId { get; set; }
    /// <summary>
    /// 虚拟卡号
    /// </summary>
    public string tableCardNo { get; set; }
    /// <summary>
    /// 开台备注
    /// </summary>
    public string diningRemark { get; set; }
    /// <summary>
    /// 是否主台
    /// </summary>
    public bool IsMainTable { get; set; }
    /// <summary>
    /// 计时收费方案ID
    /// </summary>
    public long timerChargeId { get; set; }
  }

  /// <summary>
  /// 挂菜
  /// </summary>
  public class CreateRestaurantHangDishRequest
  {
    /// <summary>
    /// 订单ID
    /// </summary>
    public long OrderId { get; set; }
    /// <summary>
    /// 挂菜信息（json)
    /// </summary>
    public string Dishes { get; set; }
    /// <summary>
    /// 视频的HashCode
    /// </summary>
    public string HashCode { get; set; }
  }
  /// <summary>
  /// 正餐结算
  /// </summary>
  public class SubmitSettleRequest
  {
    /// <summary>
    /// 订单Id
    /// </summary>
    public long OrderId { get; set; }
    /// <summary>
    /// 打印Id
    /// </summary>
    public long CashBillId { get; set; }
    /// <summary>
    /// 打印端口
    /// </summary>
    public string PrinterPort { get; set; }
    /// <summary>
    ///打印地址
    /// </summary>
    public string PrinterIp { get; set; }
    /// <summary>
    /// 打印页眉行数
    /// </summary>
    public int HeaderLines { get; set; }
    /// <summary>
    /// 打印页脚行数
    /// </summary>
    public int FooterLines { get; set; }
  }
  /// <summary>
  /// 团购单付款
  /// </summary>
  public class GrouponPaymentTicketPayRequest
  {
    /// <summary>
    /// 订单Id
    /// </summary>
    public long OrderId { get; set; }
    /// <summary>
    /// 支付方式Id
    /// </summary>
    public int PaymentPatternId { get; set; }
    /// <summary>
    /// 使用的券信息
    /// </summary>
    public string TicketData { get; set; }
    /// <summary>
    /// 团购Code
    /// </summary>
    public string GrouponCode { get; set; }
  }
  /// <summary>
  /// 抵余额券付款
  /// </summary>
  public class ReUseTicketPayRequest
  {
    /// <summary>
    /// 订单Id
    /// </summary>
    public long OrderId { get; set; }
    /// <summary>
    /// 消费付款Id
    /// </summary>
    public long PaymentId { get; set; }
  }
  /// <summary>
  /// 会员卡支付退款
  /// </summary>
  public class MemberPayRefundRequest
  {
    /// <summary>
    /// 订单Id
    /// </summary>
    public long OrderId { get; set; }
    /// <summary>
    /// 付款Id
    /// </summary>
    public long PaymentId { get; set; }
    /// <summary>
    /// 退款金额
    /// </summary>
    public decimal RefundAmount { get; set; }
  }
  /// <summary>
  /// 清除结算付款明细
  /// </summary>
  public class ClearSettlePaymentItemRequest
  {
    /// <summary>
    /// 订单Id
    /// </summary>
    public long OrderId { get; set; }
    /// <summary>
    /// 付款Id
    /// </summary>
    public long PaymentId { get; set; }
    /// <summary>
    /// 清账金额
    /// </summary>
    public decimal Amount { get; set; }
  }
  /// <summary>
  /// 使用一次性会员卡
  /// </summary>
  public class ApplyTempMemberCardRequest
  {
    /// <summary>
    /// 优惠会员卡号
    /// </summary>
    public string PreferentialMemberCard { get; set; }
    /// <summary>
    /// 支付会员卡号
    /// </summary>
    public string PayMemberCard { get; set; }
    /// <summary>
    /// 订单Id
    /// </summary>
    public long OrderId { get; set; }
  }
  /// <summary>
  /// 正餐结算付款
  /// </summary>
  public class SettlePaymentRequest
  {
    /// <summary>
    /// 支付方式Id
    /// </summary>
    public long PaymentPatternId { get; set; }
    /// <summary>
    /// 订单Id
    /// </summary>
    public long OrderId { get; set; }
    /// <summary>
    /// 金额
    /// </summary>
    public decimal Amount { get; set; }
    /// <summary>
    /// 会员Id
    /// </summary>
    public int MemberId { get; set; }
    /// <summary>
    /// 会员卡 Id
    /// </summary>
    public int MemberCardId { get; set; }
    /// <summary>
    /// 券码Id
    /// </summary>
    public int TicketId { get; set; }

    /// <summary>
    /// 使用券的信息
    /// </summary>
    public string TicketData { get; set; }
    /// <summary>
    /// 备注
    /// </summary>
    public string Remark { get; set; }
    /// <summary>
    /// 挂账用户Id
    /// </summary>
    public int CreditUserId { get; set; }
    /// <summary>
    /// 是会员挂账就是true,不是会员挂账就是false
    /// </summary>
    public bool IsMemberCredit { get; set; }
    /// <summary>
    /// 门市收入 eg:200 
    /// </summary>
    public decimal SaleIncomeAmount { get; set; }
    /// <summary>
    /// 计次券数量
    /// </summary>
    public int FixedTicketCount { get; set; }
  }
  /// <summary>
  /// 切单
  /// </summary>
  public class CuttingTableRequest
  {
    /// <summary>
    /// 原台位Id
    /// </summary>
    public long DiningTableId { get; set; }
    /// <summary>
    /// 用餐人数
    /// </summary>
    public int PeopleNum { get; set; }
    /// <summary>
    /// 营业时段ID
    /// </summary>
    public long BusinessTimespanId { get; set; }
  }
  /// <summary>
  /// 合并台位
  /// </summary>
  public class MergeTableOrCancelMergeTableRequest
  {
    /// <summary>
    /// 主台订单ID
    /// </summary>
    public long MainOrderId { get; set; }
    /// <summary>
    /// 加台订单ID集合
    /// </summary>
    public List<long> AddedOrderIds { get; set; }
    /// <summary>
    /// 合台订单ID集合
    /// </summary>
    public List<long> RemovedOrderIds { get; set; }
  }
  /// <summary>
  /// 加台请求实体
  /// </summary>
  public class AddTableRequest
  {
    /// <summary>
    /// 主台位订单ID
    /// </summary>
    public long MainOrderId { get; set; }
    /// <summary>
    /// 台位Id
    /// </summary>

    public List<long> DiningTableIds { get; set; }
    /// <summary>
    /// 用餐人数
    /// </summary>
    public int PeopleNum { get; set; }
    /// <summary>
    /// 营业时间Id
    /// </summary>
    public long BusinessTimespanId { get; set; }
  }
  /// <summary>
  /// Identifies the shop and its account when a tablet client checks in.
  /// </summary>
  public class PadCheckClientRequest
  {
    /// <summary>
    /// 店铺号
    /// </summary>
    public string ShopCode { get; set; }
    /// <summary>
    /// 店账号
    /// </summary>
    public string UserName { get; set; }
    /// <summary>
    /// Shop account password, sent in plain text alongside the shop code and user name.
    /// </summary>
    public string UserPwd { get; set; }
  }
  /// <summary>
  /// pad端获取基础数据请求实体
  /// </summary>
  public class PadGetBaseDataRequest
  {
    /// <summary>
    /// 基本参数
    /// </summary>
    public int SystemConfigHashCode { get; set; }
    /// <summary>
    /// 口味
    /// </summary>
    public int CookingsHashCode { get; set; }
    /// <summary>
    /// 餐桌
    /// </summary>
    public int TablesHashCode { get; set; }
    /// <summary>
    /// 菜品
    /// </summary>
    public int DishesHashCode { get; set; }
    /// <summary>
    /// 菜类
    /// </summary>
    public int DishTypesHashCode { get; set; }
    /// <summary>
    /// Each field carries the hash of one data set the tablet already holds; the field names give
    /// the data set. Int values default to 0 when a field is omitted.
    /// </summary>
    public int UnitsHashCode { get; set; }
    /// <summary>
    /// 份量
    /// </summary>
    public int DishPortionsMappingsHashCode { get; set; }
    /// <summary>
    /// Same hash convention as the fields above.
    /// </summary>
    public int ReasonsHashCode { get; set; }
    public int DepartmentArchivesHashCode { get; set; }
    /// <summary>
    /// 打印机
    /// </summary>
    public int ConfigDatasHashCode { get; set; }
    /// <summary>
    /// 营业时间
    /// </summary>
    public int BusinessTimespansHashCode { get; set; }
    /// <summary>
    /// Same hash convention as the fields above.
    /// </summary>
    public int HolidaysHashCode { get; set; }
    public int TableTypesHashCode { get; set; }
    /// <summary>
    /// 结算付款
    /// </summary>
    public int PaymentTypesHashCode { get; set; }
    /// <summary>
    /// 计时收费
    /// </summary>
    public int TimeChargeOffersHashCode { get; set; }
    /// <summary>
    /// 场所
    /// </summary>
    public int AreasHashCode { get; set; }
    /// <summary>
    /// 销售方案
    /// </summary>
    public int SalePriceSchemesHashCode { get; set; }
    /// <summary>
    /// Same hash convention as the fields above.
    /// </summary>
    public int SpecialPriceSchemesHashCode { get; set; }
    public int FixedPriceSchemesHashCode { get; set; }
    /// <summary>
    /// 套餐
    /// </summary>
    public int DishPackagesHashCode { get; set; }
    /// <summary>
    /// 套餐替换
    /// </summary>
    public int DishPackageReplacesHashCode { get; set; }
    /// <summary>
    /// 套餐分组
    /// </summary>
    public int DishPackageGroupsHashCode { get; set; }
    /// <summary>
    /// Same hash convention as the fields above.
    /// </summary>
    public int MemberCouponSchemesHashCode { get; set; }
    public int AllPackageListHashCode { get; set; }
    public int TerminalsHashCode { get; set; }
    public int TerminalBindersHashCode { get; set; }
    /// <summary>
    /// 口味映射
    /// </summary>
    public int DishCookieMappingHashCode { get; set; }
    /// <summary>
    /// Same hash convention as the fields above.
    /// </summary>
    public int CookingTypesHashCode { get; set; }
    /// <summary>
    /// 菜品多规格映射
    /// </summary>
    public int DishMultiMappingsHashCode { get; set; }
    /// <summary>
    /// 折扣销售方案
    /// </summary>
    public int DiscountPriceSchemesHashCode { get; set; }
    /// <summary>
    /// Same hash convention as the fields above.
    /// </summary>
    public int PrintFormatsHashCode { get; set; }
    public int StaffsHashCode { get; set; }
    public int TeaFeesHashCode { get; set; }
    /// <summary>
    /// 打印参数配置
    /// </summary>
    public int PrintParamSettingHashCode { get; set; }
    /// <summary>
    /// 电子菜单参数
    /// </summary>
    public int EMenuConfigHashCode { get; set; }
    /// <summary>
    /// 电子菜单整单方案
    /// </summary>
    public int EMenuProjectHashCode { get; set; }
    /// <summary>
    /// 电子菜单取菜方案
    /// </summary>
    public int EMenuDishStrategyHashCode { get; set; }
    /// <summary>
    /// 电子菜单取菜单菜详细
    /// </summary>
    public int EMenuDishStrategyDetailHashCode { get; set; }
  }

  /// <summary>
  /// 检查打印机请求实体
  /// </summary>
  public class NetPrinterTestRequest
  {
    /// <summary>
    /// IP地址
    /// </summary>
    public string Ip { get; set; }
    /// <summary>
    /// 端口
    /// </summary>
    public string Port { get; set; }
  }
  /// <summary>
  /// 查看在线支付的结果
  /// </summary>
  public class CheckOnlinePayResultRequest
  {
    /// <summary>
    /// 在线记录的商家订单号Id
    /// </summary>
    public long OnlinePayId { get; set; }
  }
  /// <summary>
  /// 开始同步在线支付
  /// </summary>
  public class BeginOnlinePayRequest
  {
    /// <summary>
    /// 订单Id
    /// </summary>
    public long OrderId { get; set; }
    /// <summary>
    /// 支付金额
    /// </summary>
    public decimal Amount { get; set; }
    /// <summary>
    /// 条形码,支付码支付
    /// </summary>
    public string BarCode { get; set; }

  }
  /// <summary>
  /// Dishes is a string rather than a typed list, so its format is parsed by the handler. OrderIds
  /// allows one save to cover several orders.
  /// </summary>
  public class PadSaveOrderDishesRequest
  {
    /// <summary>
    /// Session of the tablet that sends the order.
    /// </summary>
    public string SessionId { get; set; }
    public string Dishes { get; set; }
    public string Remark { get; set; }
    public List<long> OrderIds { get; set; }
    /// <summary>
    /// 账单ID
    /// </summary>
    public long TableBillId { get; set; }
    /// <summary>
    /// 打印机IP
    /// </summary>
    public string PrinterIp { get; set; }
    /// <summary>
    /// 打印机端口
    /// </summary>
    public string PrinterPort { get; set; }
    /// <summary>
    /// 页头行数
    /// </summary>
    public int HeaderLines { get; set; }
    /// <summary>
    /// 页脚行数
    /// </summary>
    public int FooterLines { get; set; }
  }
  /// <summary>
  /// 手动抹零请求实体
  /// </summary>
  public class SetManualCutMoneyRequest
  {
    /// <summary>
    /// 订单Id
    /// </summary>
    public long OrderId { get; set; }
    /// <summary>
    /// 抹零金额
    /// </summary>
    public decimal Amount { get; set; }
  }

  /// <summary>
  /// 添加菜品折扣请求实体
  /// </summary>
  public class SetDishDiscountRequest
  {
    /// <summary>
    /// 订单菜品Id(BiDiningTableDish.Id)
    /// </summary>
    public long OrderDishId { get; set; }
    /// <summary>
    /// 折扣(个位：折扣，十、百位：整数部分， 千位：整数部分 ；例如：23456:2.3456折) 百分数，如85% 那就是85 ；
    /// </summary>
    public int Discount { get; set; }
    /// <summary>
    /// 折扣原因
    /// </summary>
    public long DishDiscountReasonId { get; set; }
  }
  /// <summary>
  /// 添加菜品退菜请求实体
  /// </summary>
  public class ReturnDishRequest
  {
    /// <summary>
    /// 订单Id(BiDiningOrder.Id)
    /// </summary>
    public long DiningOrderId { get; set; }
    /// <summary>
    /// 订单菜品Id(BiDiningDish.Id)
    /// </summary>
    public long OrderDishId { get; set; }
    /// <summary>
    /// 退菜数量
    /// </summary>
    public decimal DishNum { get; set; }
    /// <summary>
    /// 退菜原因Id
    /// </summary>
    public long DishReturnReasonId { get; set; }
    /// <summary>
    /// 是否打印前台区出品单
    /// </summary>
    public bool IsPrintKit { get; set; }
  }
  /// <summary>
  /// 添加赠送请求实体
  /// </summary>
  public class SetOrCanelFreeDishRequest
  {
    /// <summary>
    ///订单菜品Id(BiDiningDish.Id)
    /// </summary>
    public long OrderDishId { get; set; }
    /// <summary>
    /// 订单Id
    /// </summary>
    public long DiningOrderId { get; set; }
    /// <summary>
    /// 赠送数量
    /// </summary>
    public decimal DishNum { get; set; }
    /// <summary>
    /// 赠送原因Id
    /// </summary>
    public long DishFreeReasonId { get; set; }

  }
  /// <summary>
  /// 更新菜品确认称重请求
  /// </summary>
  public class UpdateConfirmWeightRequest
  {

    /// <summary>
    /// 确认称重数据
    /// </summary>
    public Dictionary<long,decimal> Data { get; set; }
  }
    /// <summary>
  /// 菜品催菜请求
  /// </summary>
  public class ReminderDishRequest
  {
    /// <summary>
    /// 订单菜品Id
    /// </summary>
    public List<long> OrderDishIds { get; set; }
    /// <summary>
    /// 订单Id
    /// </summary>
    public long OrderId { get; set; }
  }

  /// <summary>
  /// 设置订单是否积分
  /// </summary>
  public class SetConsumptionNoScoreRequest
  {
    /// <summary>
    /// 消费Id
    /// </summary>
    public long ConsumptionId { get; set; }
    /// <summary>
    /// True：不积分Flase：积分
    /// </summary>
    public bool NoScore { get; set; }
  }

  /// <summary>
  /// 会员优惠券
  /// </summary>
  public class UseMemberCardRequest
  {
    /// <summary>
    /// 会员卡Id
    /// </summary>
    public int MemberCardId { get; set; }
    /// <summary>
    /// 消费Id
    /// </summary>
    public long ConsumptionId { get; set; }
    /// <summary>
    /// 卡使用方式
    /// </summary>
    public int CouponType { get; set; }
    /// <summary>
    /// 会员卡信息
    /// </summary>
    public string MemberCardInfo { get; set; }
  }
  /// <summary>
  /// 换桌请求模型
  /// </summary>
  public class ChangeOrderTableRequest
  {
    /// <summary>
    /// 订单Id
    /// </summary>
    public long OrderId { get; set; }
    /// <summary>
    /// 台位Id
    /// </summary>
    public long TableId { get; set; }
    /// <summary>
    /// 计时方案Id
    /// </summary>
    public long NewTimeChargeId { get; set; }
    /// <summary>
    /// 是否手动换价
    /// </summary>
    public bool IsChangePrice { get; set; }
    /// <summary>
    /// 是否打印加退
    /// </summary>
    public bool IsPrintKit { get; set; }
  }
  /// <summary>
  /// 催菜请求
  /// </summary>
  public class TakeOrderDishesReuest
  {
    /// <summary>
    /// 订单Id
    /// </summary>
    public long OrderId { get; set; }
    /// <summary>
    /// 菜品Id列表[600,602]
    /// </summary>
    public List<long> OrderDishIds { get; set; }
  }
  /// <summary>
  /// 打印台卡
  /// </summary>
  public class PrintTableBillRequest
  {
    /// <summary>
    /// Both ids default to 0 when omitted by the client.
    /// </summary>
    public long PrintBillId { get; set; }
    public long OrderId { get; set; }
    /// <summary>
    /// 打印机IP
    /// </summary>
    public string PrinterIp { get; set; }
    /// <summary>
    /// 打印机端口号
    /// </summary>
    public string PrinterPort { get; set; }
    /// <summary>
    /// 纸张页头行数
    /// </summary>
    public int HeaderLines { get; set; }
    /// <summary>
    /// 纸张页尾行数
    /// </summary>
    public int FooterLines { get; set; }

  }

  /// <summary>
  /// 预接待请求
  /// </summary>
  public class PreBilledOrderRequest
  {
    /// <summary>
    /// 消费Id
    /// </summary>
    public long ConsumptionId { get; set; }
    /// <summary>
    /// 消费账单Id
    /// </summary>
    public long BillId { get; set; }
    /// <summary>
    /// 打印机IP
    /// </summary>
    public string PrinterIp { get; set; }
    /// <summary>
    /// 打印机端口
    /// </summary>
    public string PrinterPort { get; set; }
    /// <summary>
    /// 页头行数
    /// </summary>
    public int HeaderLines { get; set; }
    /// <summary>
    /// 页尾行数
    /// </summary>
    public int FooterLines { get; set; }
  }
  /// <summary>
  /// 设置账单折扣请求
  /// </summary>
  public class DoPadDoApplyBillDiscountRequest
  {
    /// <summary>
    /// 是否折扣率
    /// </summary>
    public bool IsRateDiscount { get; set; }
    /// <summary>
    /// 订单Id
    /// </summary>
    public long OrderId { get; set; }
    /// <summary>
    /// 折扣(个位:折扣,十,百位:整数部分,千位:小数部分;例如:8500:0.85折) 百分数,如85% 那就是85
    /// </summary>
    public int Discount { get; set; }
    /// <summary>
    /// 原因Id
    /// </summary>
    public long ReasonId { get; set; }
  }
  /// <summary>
  /// 请求应用折扣方案
  /// </summary>
  public class DoApplyDiscountSchemeRequest
  {
    /// <summary>
    /// 订单Id
    /// </summary>
    public long OrderId { get; set; }
    /// <summary>
    /// 折扣方案
    /// </summary>
    public long SchemeId { get; set; }
    /// <summary>
    /// 原因Id
    /// </summary>
    public long ReasonId { get; set; }
  }

  /// <summary>
  /// 操作权限请求数据
  /// </summary>
  public class RightVerifyPowerRequest
  {
    /// <summary>
    /// 权限操作标识
    /// </summary>
    public Role.PosOperateType Operation { get; set; }
  }
  /// <summary>
  /// 权限操作请求数据
  /// </summary>
  public class CheckUserRoleRequest
  {
    /// <summary>
    /// 权限操作标识
    /// </summary>
    public Role.PosOperateType Operation { get; set; }
    /// <summary>
    /// 登录名
    /// </summary>
    public string LoginName { get; set; }
    /// <summary>
    /// 密码
    /// </summary>
    public string Password { get; set; }
  }
  /// <summary>
  /// 匹配用户密码
  /// </summary>
  public class PadCheckUserPasswordRequest
  {
    /// <summary>
    /// 员工Id
    /// </summary>
    public int StaffId { get; set; }
    /// <summary>
    /// 密码
    /// </summary>
    public string Password { get; set; }
  }
  /// <summary>
  /// 转台请求
  /// </summary>
  public class BatchChangeDishDiningTableRequest
  {
    /// <summary>
    /// 原台位Id
    /// </summary>
    public int originalTableId { get; set; }
    /// <summary>
    /// 原订单Id
    /// </summary>
    public long originalOrderId { get; set; }
    /// <summary>
    /// 目标台位Id
    /// </summary>
    public int aimTableId { get; set; }
    /// <summary>
    /// 目标订单Id
    /// </summary>
    public long aimOrderId { get; set; }
    /// <summary>
    /// 菜品Id列表
    /// </summary>
    public List<Int64> aimOrderDishIds { get; set; }
    /// <summary>
    /// 是否打印
    /// </summary>
    public bool isPrint { get; set; }
    /// <summary>
    /// 转台数量,如果为0则都转所有数量
    /// </summary>
    public decimal singleTransferNum { get; set; }

  }
  /// <summary>
  /// 开单请求
  /// </summary>
  public class LockTableRequest
  {
    /// <summary>
    /// 锁定账单Id
    /// </summary>
    public long WholeBillId { get; set; }
    /// <summary>
    /// 解锁其他账单 
    /// </summary>
    public bool UnlockOther { get; set; } = true;
  }
  /// <summary>
  /// 清台请求
  /// </summary>
  public class ClearUpTableRequest
  {
    /// <summary>
    /// 台位Id
    /// </summary>
    public long TableId { get; set; }
    /// <summary>
    /// 订单Id
    /// </summary>
    public long OrderId { get; set; }
  }
  /// <summary>
  /// 预约转开台
  /// </summary>
  public class BookToOrderRequest
  {
    /// <summary>
    /// 预约记录Id
    /// </summary>
    public int BookOrderId { get; set; }

    /// <summary>
    /// Tables the booking is opened on; may list more than one table.
    /// </summary>
    public List<Int64> TableIds { get; set; }
  }
  /// <summary>
  /// 开台请求
  /// </summary>
  public class OpenTableRequest
  {
    /// <summary>
    /// 开台台位Id列表
    /// </summary>
    public List<Int64> diningTableIds { get; set; }
    /// <summary>
    /// 人数
    /// </summary>
    public int peopleNum { get; set; }

    /// <summary>
    /// 开台备注
    /// </summary>
    public string diningRemark { get; set; }
    /// <summary>
    /// 服务员对象
    /// </summary>
    public BiStaffInfo waiter { get; set; }

    /// <summary>
    /// 营业时间Id
    /// </summary>
    public long businessTimespanId { get; set; }

    /// <summary>
    /// 授权
    /// </summary>
    public int authorizer { get; set; }
    /// <summary>
    /// 台卡号
    /// </summary>
    public string tableCardNo { get; set; }
    /// <summary>
    /// Creator id; defaults to 0 when the client omits it.
    /// </summary>
    public int createBy { get; set; }
    /// <summary>
    /// 计时收费方案Id
    /// </summary>
    public long timerChargeId { get; set; }

  }
  /// <summary>
  /// 请求获取订单信息
  /// </summary>
  public class GetTableDetailInfoRequest
  {
    /// <summary>
    /// 订单编号
    /// </summary>
    public long orderId { get; set; }
    /// <summary>
    /// 台位类型
    /// </summary>

    public long tableTypeId { get; set; }
  }
}
