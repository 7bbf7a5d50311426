/*
 * Code-behind for a dialog that refunds a member card recharge order. On start it fills the two
 * choice lists and, when an order number is given, loads the card and the recharge detail. It then
 * pre-fills the refund amounts with the order's remaining settlement amounts. The two tab handlers
 * switch between whole-order and partial refunds and reset the amount fields to match. Submit
 * checks operator permission, converts the text amounts to decimals and validates them against the
 * remaining amounts. It then calls the refund service and closes the dialog with Yes on success.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using DALLALIN.RMS.BusinessLogicCommon.Enums.Role;
using DALLALIN.RMS.BusinessLogicCommon.Models;
using DALLALIN.RMS.Business.Apis;
using DALLALIN.RMS.Business.Services.MemberCard;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Models.ParamModel.Member;
using DALLALIN.RMS.Models.ResponseModel.Member;
using DALLALIN.RMS.POS.Components.Cores;

namespace DALLALIN.RMS.POS.Pages.Member.Recharge;

public partial class MemberRefundRechargeDialog
{
    /// <summary>
    /// When this is null or whitespace, nothing is loaded, so the amount fields stay null and
    /// MemberRechargeInfo stays unset.
    /// </summary>
    [Parameter] public string? OrderNo { get; set; }

    [Parameter] public long CardId { get; set; }

    /// <summary>
    /// 会员卡信息
    /// </summary>
    private CardDetailVModel CardInfo { get; set; } = new();

    /// <summary>
    /// 充值优惠信息
    /// </summary>
    private MemberCardRechargeResponse? MemberRechargeInfo { get; set; }

    private RevokeCardRechargeParam RefundRequest { get; set; } = new();

    /// <summary>
    /// 整单下拉框
    /// </summary>
    private List<SelectedItem> EntireOrderItems { get; set; } = new();

    /// <summary>
    /// 整单下拉框
    /// </summary>
    private List<SelectedItem> RefundAllAmountItems { get; set; } = new();

    /// <summary>
    /// The three refund amounts are kept as text and only turned into decimals with ToDecimal in
    /// OnSubmit.
    /// </summary>
    private string? _refundSelfAmount;

    private string? _refundGiveAmount;

    private string? _refundPayAmount;

    private decimal _refundScore;

    protected override async Task OnInitializedAsync()
    {
        await ItemInit();
        if (!OrderNo.IsNullOrWhiteSpace())
        {
            await InvokeInLoading(async () =>
            {
                CardInfo = await new MemberApi().GetMemberCardById(CardId);

                MemberRechargeInfo = await new MemberApi().RechargeDetail(OrderNo);

                // The dialog opens in whole-amount mode, so the fields below start at the
                // remaining amounts.
                RefundRequest.IsRefundAllAmount = true;

                RefundRequest.OrderId = MemberRechargeInfo.OrderId;

                RefundRequest.VoucherNo = MemberRechargeInfo.VoucherNo;

                _refundPayAmount = MemberRechargeInfo.SettlementSelfAmount.ToString();

                _refundSelfAmount= MemberRechargeInfo.SettlementSelfAmount.ToString();

                _refundGiveAmount = MemberRechargeInfo.SettlementGiveAmount.ToString();

                // The refunded score is the smaller of the card's score and the score the recharge
                // gave. For example, card 30 and gift 50 gives 30.
                _refundScore = MemberRechargeInfo.CardScore < MemberRechargeInfo.GiftScore
                    ? MemberRechargeInfo.CardScore
                    : MemberRechargeInfo.GiftScore;
                return true;
            }, "加载中，请稍候...");
        }

        await base.OnInitializedAsync();
    }

    private async Task ItemInit()
    {
        // The Value strings are passed to bool.Parse in the tab handlers, so they must stay "True"
        // or "False".
        EntireOrderItems.Add(new SelectedItem() { Text = "按整单退款", Value = "True" });
        EntireOrderItems.Add(new SelectedItem() { Text = "按指定金额部分退款", Value = "False" });

        RefundAllAmountItems.Add(new SelectedItem() { Text = "按剩余实储金额整单退款", Value = "True" });
        RefundAllAmountItems.Add(new SelectedItem() { Text = "按指定金额整单退款", Value = "False" });

        await Task.CompletedTask;
    }

    private async Task OnTabChangeEntireOrder(string val)
    {
        RefundRequest.IsEntireOrder = bool.Parse(val);

        await OnChangeEntireOrder(RefundRequest.IsEntireOrder);
    }

    /// <summary>
    /// The branch reads RefundRequest.IsEntireOrder rather than the argument; the only caller
    /// passes that same value.
    /// </summary>
    private async Task OnChangeEntireOrder(bool val)
    {
        if (RefundRequest.IsEntireOrder){
            RefundRequest.IsRefundAllAmount = true;
            _refundPayAmount = MemberRechargeInfo.SettlementSelfAmount.ToString();
            _refundSelfAmount = MemberRechargeInfo.SettlementSelfAmount.ToString();
            _refundGiveAmount = MemberRechargeInfo.SettlementGiveAmount.ToString();
        }else{
            RefundRequest.IsRefundAllAmount = false;
            _refundSelfAmount = "0";
            _refundGiveAmount = "0";
            _refundPayAmount = "0";
        }
        await Task.CompletedTask;
    }

    private async Task OnTabChangeRefundAllAmount(string isR)
    {
        RefundRequest.IsRefundAllAmount = bool.Parse(isR);

        await OnChangeRefundAllAmount(RefundRequest.IsRefundAllAmount);
    }

    private async Task OnChangeRefundAllAmount(bool isR)
    {
        if(RefundRequest.IsRefundAllAmount){
            _refundPayAmount = MemberRechargeInfo.SettlementSelfAmount.ToString();
            _refundSelfAmount = MemberRechargeInfo.SettlementSelfAmount.ToString();
            _refundGiveAmount = MemberRechargeInfo.SettlementGiveAmount.ToString();
        }else{
            _refundPayAmount = "0";
            _refundSelfAmount = MemberRechargeInfo.SettlementSelfAmount.ToString();
            _refundGiveAmount = MemberRechargeInfo.SettlementGiveAmount.ToString();
        }
        await Task.CompletedTask;
    }

    private async Task OnSubmit()
    {
        // Nothing is sent unless the operator passes the IntegClearing permission check.
        if (!await RightVerifyPower(PosOperateType.IntegClearing))
        {
            return;
        }

        RefundRequest.RefundAmount =  _refundPayAmount.ToDecimal();
        // For a whole order the self amount comes from its own field. Otherwise the pay amount is
        // used as the self amount, so a partial refund entering 100 sends SelfAmount 100.
        RefundRequest.SelfAmount =    RefundRequest.IsEntireOrder ?  _refundSelfAmount.ToDecimal() : _refundPayAmount.ToDecimal();
        RefundRequest.GiveAmount =  _refundGiveAmount.ToDecimal();
        RefundRequest.RefundScore =  _refundScore;

        // The checks run in order and stop at the first failure. With a remaining self amount of
        // 200, entering 250 fails the second check, while 200 passes.
        if(RefundRequest.SelfAmount <= 0){
            await AlertDialog.ShowErrorMessage("退款金额必须大于0");
            return;
        }

        if(RefundRequest.SelfAmount > MemberRechargeInfo.SettlementSelfAmount){
            await AlertDialog.ShowErrorMessage("退款金额必须小于剩余实储金额");
            return;
        }

        if(RefundRequest.GiveAmount > MemberRechargeInfo.SettlementGiveAmount){
            await AlertDialog.ShowErrorMessage("退款赠送金额必须小于剩余赠送金额");
            return;
        }

        // The dialog closes with Yes only when the loading wrapper returns true.
        if (await InvokeInLoading(async () =>
            {
                await new RechargeService().OrderRefundAsync(RefundRequest);

                return true;
            }, "加载中，请稍候..."))
        {
            await Close(DialogResult.Yes);
        }
    }
}
