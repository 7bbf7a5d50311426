/*
 * Drives the restaurant POS settle panel. It picks the payment methods this terminal may offer,
 * with a text filter over them. It records which methods count as opened. On each Settle parameter
 * it rebuilds the received, pending and refund lists and plans how any overpayment is refunded
 * across successful pays. Nearly every user action only raises OnOpeationClick with an event type
 * and argument, so the parent does the real work. The one-time setup runs on the first non-null
 * Settle, and Checkout hands the parent the refund plan built by CalcOverflowPayInfo and
 * ChangeOverflowRefund.
 */
using BootstrapBlazor.Components;

using Microsoft.AspNetCore.Components;

using DALLALIN.RMS.Business;
using DALLALIN.RMS.Business.Services.BarcodePay;
using DALLALIN.RMS.Business.Services;
using DALLALIN.RMS.BusinessLogicCommon;
using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.BusinessLogicCommon.Models;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic;
using DALLALIN.RMS.Common;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Common.Log;
using DALLALIN.RMS.Models.Entitys;
using DALLALIN.RMS.Models.ViewModels.Consumption;
using DALLALIN.RMS.POS.Components;
using DALLALIN.RMS.POS.Components.Cores;
using DALLALIN.RMS.POS.Components.DallalinPopover;
using DALLALIN.RMS.POS.Cores;
using DALLALIN.RMS.POS.Cores.Models;

namespace DALLALIN.RMS.POS.Pages.Components;

public partial class SettleComp : BaseComponent
{
    /// <summary>
    /// Full filtered list of payment methods; filled once, since LoadPayemnts skips the query when
    /// it already has items.
    /// </summary>
    private List<BiPaymentPatternInfo> payments = new List<BiPaymentPatternInfo>( );
    /// <summary>
    /// What the payment search shows; with an empty key it is the same list instance as payments,
    /// not a copy.
    /// </summary>
    private List<BiPaymentPatternInfo> displayPayments = new List<BiPaymentPatternInfo>( );

    private SettleMemberCardShowComp? memberCardShowComp;
    private bool hideOrderAmountDetail = true;
    private bool hidePromoDetail;
    private bool hidRevocation = true;
    private List<ConsumptionPayVModel> successPays = new List<ConsumptionPayVModel>( );
    private List<ConsumptionPayVModel> exceptionPays = new List<ConsumptionPayVModel>( );
    private List<ConsumptionPayRefundData> totalRefundPays = new List<ConsumptionPayRefundData>( );
    /// <summary>
    /// 首次加载结算，需要LoadPayemnts，后续的加载只需更新已收明细等以及
    /// 其它餐饮等
    /// </summary>
    private bool isFirstLoadSettle = true;

    /// <summary>
    /// Popover holding the round-off choices; it is closed before the round-off events are raised.
    /// </summary>
    private DallalinPopoverTag? compManualRoundoff;
    /// <summary>
    /// Payment pattern id to opened flag; ids never written here count as opened in OnPayClick.
    /// </summary>
    private Dictionary<long , bool> payIsOpenedMap = new Dictionary<long , bool>( );

    private bool hasOverflowPay;
    private decimal overFlowPayAmount;

    private string searchKey = string.Empty;

    private bool hasCanUsedPromo;

    /// <summary>
    /// Pay Id to the amount of overpayment to refund from that pay; CalcOverflowPayInfo rebuilds
    /// it, ChangeOverflowRefund edits it, and Checkout sends it on.
    /// </summary>
    private Dictionary<long , decimal> overflowPayRefundAmountMaps = new Dictionary<long , decimal>( );

    [Parameter]
    public EventCallback<OrderOpeationEventArg> OnOpeationClick { get; set; }
    [Parameter]
    public ConsumptionService? Settle { get; set; }
    [Parameter]
    public PrintConfigVModel? PrintConfig { get; set; }

    protected override async Task OnInitializedAsync()
    {
        await base.OnInitializedAsync( );
        LoadPayemnts( );
    }

    /// <summary>
    /// Keeps enabled methods that are neither ByDevice nor StoredCredit and whose PayScene and
    /// PayTerminal contain the restaurant and POS-settle values as strings, ordered by SortIndex.
    /// </summary>
    void LoadPayemnts()
    {
        if (payments.IsNullOrEmpty( ))
        {
            payments = DataCache.Instance.PaymentTypes
               .Where( t => t.IsEnable == 1 && t.PaymentPatternType != (int) PaymentPatternType.ByDevice && t.PaymentPatternType != (int) PaymentPatternType.StoredCredit )
               .Where( t => t.PayScene.Contains( ((int) PayScene.Resturant).ToStr( ) ) && t.PayTerminal.Contains( ((int) PayTerminal.PosSettle).ToStr( ) ) )
               .OrderBy( t => t.SortIndex )
               .ToList( );

            // Rebuilds displayPayments so the new list shows through the current search key.
            SearchPayments( );
        }
    }

    /// <summary>
    /// Reads Settle from the incoming parameters before base.SetParametersAsync applies them, so
    /// the Settle property still holds the previous value here and the local settle is used
    /// instead.
    /// </summary>
    public override async Task SetParametersAsync(ParameterView parameters)
    {
        if (parameters.TryGetValue<ConsumptionService>( nameof( Settle ) , out var settle ))
        {
            await Invoke( async () =>
            {
                if (settle != null && isFirstLoadSettle)
                {
                    LoadPayemnts( );

                    //首次进入时判断默认是否打开订单详情
                    // 如果订单子项或整单费用没有内容，并且没有促销，则默认不打开订单详情
                    hideOrderAmountDetail = (settle.OrderLogic.OrderItems.Count <= 0
                        || settle.OrderLogic.OrderFees.Count <= 0) && !(settle?.OrderLogic?.ConsumptionPromos?.Count > 0);

                    // Only Wechat, the four coupon types and Stored get an entry; other types stay
                    // absent and therefore usable.
                    foreach (var pay in payments)
                    {
                        if (pay.PaymentPatternType == (int) PaymentPatternType.Wechat)
                        {
                            try
                            {
                                //获取联网支付方式支持的方式
                                payIsOpenedMap[ pay.PaymentPatternId ] = BarcodePayService.GetForRestaurant(
                                    OnlinePaymentAccountType.SumParty , LocalData.TerminalId , settle.OrderLogic.MainOrder.Order.FloorId ) != null;
                            }
                            catch (Exception ex)
                            {
                                LogUtil.Error( "获取支付信息错误" , ex );
                            }
                            continue;
                        }

                        // 团购券相关支付 绑定了券组就认为是开通了
                        if (pay.PaymentPatternType == (int) PaymentPatternType.Coupon
                            || pay.PaymentPatternType == (int) PaymentPatternType.CouponDouyin
                            || pay.PaymentPatternType == (int) PaymentPatternType.CouponMeituan
                            || pay.PaymentPatternType == (int) PaymentPatternType.CouponSelf)
                        {
                            // Coupon methods count as opened only when a coupon group is bound.
                            payIsOpenedMap[ pay.PaymentPatternId ] = pay.ExtraVm?.GroupCouponIsBind == true;
                        }
                        //会员储值
                        else if (pay.PaymentPatternType == (int) PaymentPatternType.Stored)
                        {
                            // Stored-value pay is always marked closed, so clicking it does
                            // nothing.
                            payIsOpenedMap[ pay.PaymentPatternId ] = false;
                        }
                    }
                    // Cleared only after a non-null settle, so later Settle updates skip the block
                    // above.
                    isFirstLoadSettle = false;
                }

                // 初始化已收明细
                if (settle != null)
                {
                    // These lists are rebuilt on every Settle parameter, not just the first.
                    successPays = settle.OrderLogic?.Pays?.Where( t => t.Pay.IsSuccessPay ).ToList( );
                    // Pending-problem pays: waiting for confirmation, unconfirmed, or confirmation
                    // failed.
                    exceptionPays = settle.OrderLogic?.Pays?.Where( t => t.Pay.PayStatus == PayStatus.WaitforConfirm || t.Pay.PayStatus == PayStatus.UnConfirm || t.Pay.PayStatus == PayStatus.ConfirmFail ).ToList( );
                    // Flattens the refunds of all pays, treating a null Refunds as empty; with no
                    // pays the result is an empty list.
                    totalRefundPays = settle.OrderLogic?.Pays?.SelectMany( t => t.Refunds ?? [] ).ToList( ) ?? [];
                    // Must follow the successPays assignment, because the overflow plan draws only
                    // from successful pays.
                    CalcOverflowPayInfo( settle );
                }

                await Task.CompletedTask;
            } );
        }

        // Evaluated on every parameter set, outside the Settle branch.
        hasCanUsedPromo = settle?.OrderLogic?.HasCanUsePromoActivity( ) ?? false;

        // Applies the parameters last, after the state above is prepared from the local settle.
        await base.SetParametersAsync( parameters );
    }

    /// <summary>
    /// 计算溢收金额信息
    /// </summary>
    /// <param name="settle"></param>
    void CalcOverflowPayInfo(ConsumptionService settle)
    {
        // A fresh map each call discards any manual choices made through ChangeOverflowRefund.
        overflowPayRefundAmountMaps = new Dictionary<long , decimal>( );
        // Any null in the chain makes the lifted comparison false, so no overflow is planned.
        hasOverflowPay = settle?.OrderLogic?.Consumption?.PaidAmount > settle?.OrderLogic?.Consumption?.TotalActualAmount;
        overFlowPayAmount = hasOverflowPay ? settle!.OrderLogic!.Consumption.PaidAmount - settle.OrderLogic.Consumption.TotalActualAmount : 0M;

        if (hasOverflowPay)
        {
            // 退款排序 1.优先退回订金支付金额 2.优先退回大额支付的溢收金额
            var refundPays = successPays.OrderByDescending( t => t.Pay.IsForDeposit ).ThenByDescending( t => t.Pay.PaidAmount ).ToList( );
            var refundAmount = overFlowPayAmount;
            foreach (var p in refundPays)
            {
                if (refundAmount == 0) break;
                // The 1M start value is always replaced by one of the two branches below.
                var pRefundAmount = 1M;
                if (p.Pay.PaidAmount - refundAmount > 0)
                {
                    pRefundAmount = refundAmount;
                }
                else
                {
                    pRefundAmount = p.Pay.PaidAmount;
                }
                refundAmount -= pRefundAmount;
                // Pays with zero PaidAmount get no entry.
                if (pRefundAmount > 0)
                {
                    overflowPayRefundAmountMaps[ p.Pay.Id ] = pRefundAmount;
                }
            }
        }
    }

    /// <summary>
    /// 更改溢收退款支付方式
    /// </summary>
    /// <param name="checkState"></param>
    /// <param name="payId"></param>
    /// <returns></returns>
    async Task ChangeOverflowRefund(bool checkState , long payId)
    {
        // Toggles one pay: a pay already in the plan is dropped, freeing its share of the
        // overflow.
        if (overflowPayRefundAmountMaps.ContainsKey( payId ))
        {
            overflowPayRefundAmountMaps.Remove( payId );
        }
        else
        {
            var hasSelectAmount = overflowPayRefundAmountMaps.Values.Sum( );
            // Nothing is added once the chosen amounts already cover the overflow; the early
            // return also skips the re-render.
            if (overFlowPayAmount <= hasSelectAmount)
            {
                return;
            }
            // Example: overflow 30 with {A: 20} already chosen leaves 10; a clicked pay B with
            // PaidAmount 50 is assigned 10, while one with PaidAmount 6 is assigned 6.
            var amount = overFlowPayAmount - hasSelectAmount;
            var pay = successPays.FirstOrDefault( t => t.Pay.Id == payId );

            if (pay != null)
            {
                var refundAmount = 0M;
                if (pay.Pay.PaidAmount - amount > 0)
                {
                    refundAmount = amount;
                }
                else
                {
                    refundAmount = pay.Pay.PaidAmount;
                }
                if (refundAmount > 0)
                {
                    overflowPayRefundAmountMaps[ pay.Pay.Id ] = refundAmount;
                }
            }
        }

        StateHasChanged( );
        await Task.CompletedTask;
    }

    /// <summary>
    /// 搜索结账方式
    /// </summary>
    void SearchPayments()
    {
        // Stores the trimmed key back, so the field itself loses surrounding spaces.
        searchKey = searchKey.Trim( );
        if (string.IsNullOrWhiteSpace( searchKey ))
        {
            displayPayments = this.payments;
            return;
        }
        // Case-insensitive match on the name or on the string CommonUtil.ToFirstChineseSpell
        // returns for it.
        displayPayments = this.payments.Where( t => t.PaymentPatternName.Contains( searchKey , StringComparison.OrdinalIgnoreCase )
            || CommonUtil.ToFirstChineseSpell( t.PaymentPatternName ).Contains( searchKey , StringComparison.OrdinalIgnoreCase )
        ).ToList( );
    }

    Task MemberRecharge()
    {
        // Forwarded to the parent like the other actions; this component holds no member logic.
        return OnOpeationClick.InvokeAsync( new OrderOpeationEventArg( ) { EventType = OrderOpeationEventType.MemberRecharge } );
    }

    Task TryGetScanPayResult(ConsumptionPayData pay)
    {
        return OnOpeationClick.InvokeAsync( new OrderOpeationEventArg( ) { EventType = OrderOpeationEventType.TryGetScanPayResult , Arg = pay } );
    }
    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        await base.OnAfterRenderAsync( firstRender );
    }

    List<ConsumptionPromoData> GetAllPromoItems()
    {
        // 返回所有可用优惠信息
        return Settle?.OrderLogic?.GetSettlePromoSummary( ) ?? new List<ConsumptionPromoData>( );
    }

    /// <summary>
    /// 刷新会员信息
    /// </summary>
    /// <returns></returns>
    public async Task RefreshMemberInfo(CardDetailVModel? card = null)
    {
        // Awaits a completed task when the member card child is not rendered.
        await (memberCardShowComp?.RefreshMemberInfo( card ) ?? Task.CompletedTask);
    }

    async Task RevokePromo(ConsumptionPromoData promoItem)
    {
        await OnOpeationClick.InvokeAsync( new OrderOpeationEventArg( ) { EventType = OrderOpeationEventType.RevokePromo , Arg = promoItem } );
    }

    async Task RevokePay(ConsumptionPayVModel pay)
    {
        await OnOpeationClick.InvokeAsync( new OrderOpeationEventArg( ) { EventType = OrderOpeationEventType.RevokePay , Arg = pay } );
    }

    async Task WholeOrderDiscount()
    {
        await OnOpeationClick.InvokeAsync( new OrderOpeationEventArg( ) { EventType = OrderOpeationEventType.DiscountAllBill } );
    }

    async Task ManualRoundoff(decimal amount)
    {
        // 需要先关闭Popover在执行操作，否则会导致报错
        compManualRoundoff?.OnDisplayContent?.Invoke( );
        // The chosen amount travels as Arg for the parent to apply.
        await OnOpeationClick.InvokeAsync( new OrderOpeationEventArg( ) { EventType = OrderOpeationEventType.ManualRoundoff , Arg = amount } );
    }

    async Task ManualRoundoffBySelf()
    {
        // Closed first for the same reason as in ManualRoundoff.
        compManualRoundoff?.OnDisplayContent?.Invoke( );
        await OnOpeationClick.InvokeAsync( new OrderOpeationEventArg( ) { EventType = OrderOpeationEventType.ManualRoundoffBySelf } );
    }

    async Task PrintSettleBillChanged()
    {
        await OnOpeationClick.InvokeAsync( new OrderOpeationEventArg( ) { EventType = OrderOpeationEventType.PrintSettleBill } );
    }

    async Task InvoiceAfterSettleChanged()
    {
        await OnOpeationClick.InvokeAsync( new OrderOpeationEventArg( ) { EventType = OrderOpeationEventType.InvoiceAfterSettle } );
    }

    async Task PrintKitchenBillChanged()
    {
        await OnOpeationClick.InvokeAsync( new OrderOpeationEventArg( ) { EventType = OrderOpeationEventType.ChangePrintKitchenBill } );
    }

    async Task FreeOrder()
    {
        await OnOpeationClick.InvokeAsync( new OrderOpeationEventArg( ) { EventType = OrderOpeationEventType.FreeOrder } );
    }

    async Task OnPayClick(BiPaymentPatternInfo pay)
    {
        //支付方式未开通，禁止使用
        if (!payIsOpenedMap.TryGetValue( pay.PaymentPatternId , out var paySnIsOpened ))
            paySnIsOpened = true;

        // A closed method is ignored silently, with no event raised.
        if (paySnIsOpened == false)
            return;
        await OnOpeationClick.InvokeAsync( new OrderOpeationEventArg( ) { EventType = OrderOpeationEventType.Pay , Arg = pay } );
    }

    async Task Checkout()
    {
        // Passes the plan dictionary itself, so the parent sees the map this component holds.
        await OnOpeationClick.InvokeAsync( new OrderOpeationEventArg( ) { EventType =
            OrderOpeationEventType.Checkout , Arg=new ConsumptionSettleArgVModel(){
                OverflowRefundAmounts=overflowPayRefundAmountMaps
            }} );
    }

    async Task MemberLogin()
    {
        await OnOpeationClick.InvokeAsync( new OrderOpeationEventArg( ) { EventType = OrderOpeationEventType.MemberLogin } );
    }

    async Task MemberRegister()
    {
        await OnOpeationClick.InvokeAsync( new OrderOpeationEventArg( ) { EventType = OrderOpeationEventType.MemberRegister } );
    }

    async Task MemberLogout()
    {
        await OnOpeationClick.InvokeAsync( new OrderOpeationEventArg( ) { EventType = OrderOpeationEventType.MemberLogout } );
    }

    async Task CouponPay()
    {
        await OnOpeationClick.InvokeAsync( new OrderOpeationEventArg( ) { EventType = OrderOpeationEventType.CouponPay } );
    }

    async Task SelectPromoActivity()
    {
        await OnOpeationClick.InvokeAsync( new OrderOpeationEventArg( ) { EventType = OrderOpeationEventType.SelectPromoActivity } );
    }

    async Task DepositRefund(ConsumptionDepositData deposit)
    {
        // The deposit actions pass the chosen deposit as Arg and leave refunding, converting or
        // applying it to the parent.
        await OnOpeationClick.InvokeAsync( new OrderOpeationEventArg( ) { EventType = OrderOpeationEventType.DepositRefund , Arg = deposit } );
    }

    async Task DepositChangeConsumption(ConsumptionDepositData deposit)
    {
        await OnOpeationClick.InvokeAsync( new OrderOpeationEventArg( ) { EventType = OrderOpeationEventType.DepositChangeConsumption , Arg = deposit } );
    }

    async Task UseDeposit(ConsumptionDepositData deposit)
    {
        await OnOpeationClick.InvokeAsync( new OrderOpeationEventArg( ) { EventType = OrderOpeationEventType.UseDeposit , Arg = deposit } );
    }

    Task MemberEquitiesCard()
    {
        return OnOpeationClick.InvokeAsync( new OrderOpeationEventArg( ) { EventType = OrderOpeationEventType.MemberEquitiesCard } );
    }

    Task MemberBuyCouponPackage()
    {
        return OnOpeationClick.InvokeAsync( new OrderOpeationEventArg( ) { EventType = OrderOpeationEventType.MemberBuyCouponPackage } );
    }

    /// <summary>
    /// 打印小票配置模型
    /// </summary>
    public class PrintConfigVModel
    {
        /// <summary>
        /// 打印厨房小票
        /// </summary>
        public bool PrintKitchenBill { get; set; }
        /// <summary>
        /// 开发票
        /// </summary>
        public bool InvoiceAfterSettle { get; set; }
        /// <summary>
        /// 结账单
        /// </summary>
        public bool PrintSetteBill { get; set; }
    }
}
