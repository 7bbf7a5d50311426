using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.BusinessLogicCommon.Enums.Member;

namespace DALLALIN.RMS.Models.ResponseModel.Coupon;

/// <summary>
/// Coupon package purchase order. GiftCoupon is JSON that maps coupon template ids to counts.
/// ExecuteStatus is 0 when nothing was gifted, 1 when part was gifted and 2 when all was gifted.
/// RefundTime is null until the order is refunded.
/// </summary>
public class MemberBuyCouponPackageResponse
{
    /// <summary>
    /// 订单Id。
    /// </summary>
    public long OrderId { get; set; }
    
    /// <summary>
    /// 交易单号。
    /// </summary>
    public string TradeNo { get; set; }
    
    /// <summary>
    /// 券码。
    /// </summary>
    public string VoucherNo { get; set; }
    
    /// <summary>
    /// 退款券码。
    /// </summary>
    public string RefundVoucherNo { get; set; }
    
    /// <summary>
    /// 卡号。
    /// </summary>
    public string CardNumber{ get; set; }
    
    /// <summary>
    /// 卡面号
    /// </summary>
    public string CardFaceNo { get; set; }

    /// <summary>
    /// 卡id
    /// </summary>
    public long CardId { get; set; }

    /// <summary>
    /// 会员手机号。
    /// </summary>
    public string Mobile { get; set; }

    /// <summary>
    /// 会员姓名。
    /// </summary>
    public string Name { get; set; }

    /// <summary>
    /// 购买日期。
    /// </summary>
    public DateTime BuyDate { get; set; }
    
    /// <summary>
    /// 营销工具包名称。
    /// </summary>
    public string CouponPackageName { get; set; }

    /// <summary>
    /// 执行赠送优惠券组合。
    /// {"优惠券Id":张数}
    /// </summary>
    public string GiftCoupon { get; set; }
    
    /// <summary>
    /// 优惠券组合执行状态：0-未赠送 1-部分赠送 2-已赠送
    /// </summary>
    public int ExecuteStatus { get; set; }
    
    /// <summary>
    /// 执行错误信息
    /// </summary>
    public string ExecuteErrorMsg { get; set; }
    
    /// <summary>
    /// 卡种
    /// </summary>
    public string CardLevelName { get; set; }
    
    /// <summary>
    /// 退款时间。
    /// </summary>
    public DateTime? RefundTime { get; set; }
    
    /// <summary>
    /// 会员姓名
    /// </summary>
    public string MemberName { get; set; }
    
    /// <summary>
    /// 实付金额
    /// </summary>
    public decimal PayAmount { get; set; }
    
    /// <summary>
    /// 付款方式名称
    /// </summary>
    public string PaymentPatternName { get; set; }
    
    /// <summary>
    /// 来源
    /// </summary>
    public TerminalType SourceType { get; set; }
    
    /// <summary>
    /// 订单状态
    /// </summary>
    public MemberOrderStatus OrderStatus { get; set; }
    
    /// <summary>
    /// 赠送券总张数。
    /// </summary>
    public long TotalCouponCount { get; set; }
    
    /// <summary>
    /// 已使用券总张数。
    /// </summary>
    public long UsedCouponCount { get; set; }
    
    /// <summary>
    /// 未使用券总张数。
    /// </summary>
    public long UnusedNumCouponCount { get; set; }
    
    /// <summary>
    /// 操作人
    /// </summary>
    public string CreatedName { get; set; }
    
    /// <summary>
    /// 机构名称
    /// </summary>
    public string OrgName { get; set; }
    
    /// <summary>
    /// 理由
    /// </summary>
    public string Reason { get; set; }
}
