/*
 * A dialog that raises or lowers a member card's own balance and gift balance. On start it seeds
 * the projected balances from the card. It then loads enabled cash, bank card and Wechat payment
 * patterns from the cache with cash preselected, and fetches the card's organisation settlement
 * info. Switching direction or editing an amount recomputes both projected balances. Submitting
 * checks the payment, the amounts and the operator's permission, then sends a new change request
 * to the balance service and closes the dialog with true when the call completes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using DALLALIN.RMS.Business.Apis;
using DALLALIN.RMS.Business;
using DALLALIN.RMS.Common.SnowFlake;
using DALLALIN.RMS.Models.Entitys;
using DALLALIN.RMS.Models.Enums.Member;
using DALLALIN.RMS.Models.ParamModel.Member;
using DALLALIN.RMS.Models.ResponseModel.Member;
using DALLALIN.RMS.POS.Components.Cores;
using DALLALIN.RMS.BusinessLogicCommon.Models;
using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.BusinessLogicCommon.Enums.Role;
using DALLALIN.RMS.Business.Infrastructure;
using DALLALIN.RMS.Business.Services.Handover;
using DALLALIN.RMS.Business.Services;
using static DALLALIN.RMS.POS.Components.DallalinInput;
using DALLALIN.RMS.POS.WinForms.Controls;
using DALLALIN.RMS.POS.Components;

namespace DALLALIN.RMS.POS.Pages.Member
{
    /// <summary>
    /// 会员卡余额调整对话框
    /// 顶部标签切换：余额增加 / 余额减少
    /// </summary>
    public partial class MemberCardBalanceChangeDialog : BaseDialog<bool>
    {
        /// <summary>
        /// Holds the form inputs; OnChange copies only its SelfBalance, GiveBalance and Remark into
        /// the request it sends.
        /// </summary>
        private MemberCardBalanceChangeParamModel RequestData { get; set; } = new();

        private MemberCardOrgSettlementResponse OrgSettlementInfo { get; set; } = new();

        [Parameter]
        public CardDetailVModel CardInfo { get; set; }

        /// <summary>
        /// False by default, so the dialog starts in deduct mode; true means the balances are
        /// increased.
        /// </summary>
        private bool IsStored { get; set; }

        /// <summary>
        /// Projected balances after the change, shown to the user; they start at the card's current
        /// Money and PresentMoney.
        /// </summary>
        private decimal afterSelfAmount;
        private decimal afterGiveAmount;
        private List<BiPaymentPatternInfo> allPayments = new List<BiPaymentPatternInfo>();
        private List<BiPaymentPatternInfo> rechargePayments = new List<BiPaymentPatternInfo>();
        private DALLALIN.RMS.Models.Entitys.BiPaymentPatternInfo CurrentPayment;
        private bool isExcuting;

        protected override async Task OnInitializedAsync()
        {
            RequestData = new MemberCardBalanceChangeParamModel()
            {
                CardId = CardInfo.CardId,
            };
            afterSelfAmount = CardInfo.Money;
            afterGiveAmount = CardInfo.PresentMoney;
            await InvokeInLoadingWithLoadingTimer(async () =>
            {
                LoadPaymentData();
                OrgSettlementInfo = await new MemberApi().GetMemberCardOrgSettlement(CardInfo.CardId);
            });

            await base.OnInitializedAsync();
        }

        /// <summary>
        /// 加载支付方式数据
        /// </summary>
        private void LoadPaymentData()
        {
            allPayments = DataCache.Instance.PaymentTypes;
            //只取现金、银行卡、微信支付方式
            rechargePayments = allPayments.Where(o => o.IsEnable == (int)Enables.Yes && (o.PaymentPatternType == (int)PaymentPatternType.Wechat ||
                    o.PaymentPatternType == (int)PaymentPatternType.Cash || o.PaymentPatternType == (int)PaymentPatternType.BankCard)).ToList();
            // Stays null when no enabled cash pattern exists, and OnSubmit then refuses to proceed
            // until a payment is chosen.
            CurrentPayment = rechargePayments.FirstOrDefault(x => x.PaymentPatternType == (int)PaymentPatternType.Cash);
        }

        /// <summary>
        /// 切换余额调整类型
        /// </summary>
        public async Task OnChangeIsStored(bool isStored)
        {
            // The direction affects both projections, so both are recomputed against the amounts
            // already entered.
            IsStored = isStored;
            await OnSelfAmountChange();
            await OnGiveAmountChange();
        }

        private async Task OnSelfAmountChange()
        {
            if (IsStored)
            {
                // For example, Money 100 and SelfBalance 30 give 130 when storing and 70 when
                // deducting.
                afterSelfAmount = CardInfo.Money + RequestData.SelfBalance;
            }
            else
            {
                afterSelfAmount = CardInfo.Money - RequestData.SelfBalance;
            }
        }

        private async Task OnGiveAmountChange()
        {
            if (IsStored)
            {
                // Same rule for the gift balance: PresentMoney 50 and GiveBalance 10 give 60
                // stored or 40 deducted.
                afterGiveAmount = CardInfo.PresentMoney + RequestData.GiveBalance;
            }
            else
            {
                afterGiveAmount = CardInfo.PresentMoney - RequestData.GiveBalance;
            }
        }

        /// <summary>
        /// 提交余额调整
        /// </summary>
        public async Task OnSubmit()
        {
            if (CurrentPayment == null)
            {
                await AlertDialog.ShowErrorMessage("请选择支付方式！");
                return;
            }
            await base.Invoke(async () =>
            {
                // Rejects only when both amounts are zero or less; SelfBalance 0 with GiveBalance
                // 20 passes.
                if (RequestData.SelfBalance <= 0 && RequestData.GiveBalance <= 0)
                {
                    await AlertDialog.ShowErrorMessage("变更金额必须大于0！");
                    return;
                }

                if (IsStored)
                {
                    await OnChange(MemberCardBalanceChangeType.Stored);
                }
                else
                {
                    await OnChange(MemberCardBalanceChangeType.Deducted);
                }
            }, null, null);
        }

        private async Task<MemberBalanceChangeResponse> OnChange(MemberCardBalanceChangeType changeType)
        {
            MemberBalanceChangeResponse result = null;
            // The permission check runs before the busy guard, and a denied check returns null
            // without changing isExcuting.
            if (!await RightVerifyPower(PosOperateType.BalanceEditting))
            {
                return result;
            }

            // Blocks a second submission while one is in flight; the flag is cleared in
            // finallyAction below.
            if (isExcuting)
            {
                return result;
            }

            BusinessType billingType = changeType == MemberCardBalanceChangeType.Stored ? BusinessType.Member_Balance_Stored : BusinessType.Member_Balance_Deducted;
            isExcuting = true;

            // The trade number joins the business type's numeric value, the shop code and a
            // snowflake id. For the Other payment type, PaymentAccountType takes the pattern id;
            // for every other type it takes the type number.
            var BuyRequest = new MemberCardBalanceChangeParamModel()
            {
                BusinessType = billingType,
                PaymentPatternId = CurrentPayment.PaymentPatternId,
                PaymentPatternName = CurrentPayment.PaymentPatternName,
                PaymentPatternType = CurrentPayment.PaymentPatternType,
                PaymentAccountType = CurrentPayment.PaymentPatternType == (int)PaymentPatternType.Other ? CurrentPayment.PaymentPatternId : CurrentPayment.PaymentPatternType,
                TradeNo = $"{(int)billingType}{ShopConfig.Instance.ShopCode}{SnowFlakeUtil.GetId()}",
                TerminalType = ServiceContext.Current.RequestTerminal.TerminalType,
                TerminalId = ServiceContext.Current.RequestTerminal.DeviceId,
                BusinessDate = DataCache.Instance.CurrentBusinessDate,
                HandoverId = await HandoverService.GetCurrentHandoverIdAsync(),
                BarCode = string.Empty,
                BusinessId = SnowFlakeUtil.GetId(),
                CardId = CardInfo.CardId,
                OperationAmount = 0,
                JhfMerchantCode = string.Empty,
                Remark = RequestData.Remark,
                GiveBalance = RequestData.GiveBalance,
                SelfBalance = RequestData.SelfBalance,
            };


            // The lambda returns true once the service call finishes. finallyAction resets
            // isExcuting so the dialog can submit again.
            var res = await InvokeInLoadingWithLoadingTimer(async () =>
            {
                BalanceChangeService service = new BalanceChangeService();
                var isStored = changeType == MemberCardBalanceChangeType.Stored;
                await service.BalanceChangeAsync(isStored, BuyRequest);
                return true;
            }, finallyAction: () =>
            {
                isExcuting = false;
                return Task.CompletedTask;
            });

            // The dialog closes with true only when res is true; otherwise it stays open.
            if (res)
            {
                await Close(true);
            }
            // result is never assigned after its null start, so every path through this method
            // returns null.
            return result;
        }
    }
}
