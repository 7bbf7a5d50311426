/*
 * Links a member card to the current consumption order and takes payments from member cards and
 * gift cards. Member login copies the card onto the in-memory order, then writes the same fields
 * and an operation log to the stored consumption row in one transaction. Stored-value, gift card
 * and score payments share one order of steps: validate, build the payment record, debit the card
 * in the cloud through BalanceChangeService, save the payment, and credit the debit back if saving
 * throws. Only after both succeed are the in-memory card counters reduced, so the screen shows the
 * new balance without a reload. Two read-only checks decide whether a card payment needs a
 * password and how much of the ordered dishes the card type's consumption rules exclude.
 */
using DALLALIN.RMS.Business.Apis;
using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.BusinessLogicCommon.Enums.Member;
using DALLALIN.RMS.BusinessLogicCommon.Models;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.BusinessParams;
using DALLALIN.RMS.Common.Exceptions;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Common.Log;
using DALLALIN.RMS.Models.Entitys;
using DALLALIN.RMS.Models.ParamModel.Member;
using DALLALIN.RMS.Models.ViewModels;

using Newtonsoft.Json;

namespace DALLALIN.RMS.Business.Services
{
    /// <summary>
    /// 消费单服务：会员登录，会员卡储值、积分、礼品卡支付（余额与积分保存在云端，经 BalanceChangeService 增减）
    /// </summary>
    public partial class ConsumptionService
    {
        /// <summary>
        /// 消费单有效的数据状态（会员卡种消费规则等同步表）
        /// </summary>
        private const int SyncStatusNormal = 1;

        #region 会员登录

        /// <summary>
        /// 会员登录：订单记录会员卡（会员、卡号、卡种、等级与卡信息 json）并写回消费单；
        /// 不传卡时用订单已登录的会员卡重新登录；bRefreshMemberInfo 为 true 时先从云端读取最新的卡信息
        /// </summary>
        /// <param name="card">会员卡</param>
        /// <param name="loginType">登录方式</param>
        /// <param name="bRefreshMemberInfo">是否从云端刷新会员卡信息</param>
        public async Task MemberLogin(CardDetailVModel card = null, MemberLoginType loginType = MemberLoginType.None, bool bRefreshMemberInfo = true)
        {
            // With no card passed, the card already logged in on the order is reused; if there is
            // none either, login ends silently without touching the database.
            card ??= OrderLogic.CardInfo;
            if (card == null)
            {
                return;
            }
            // The cloud is asked only for cards with a positive id, and a null answer keeps the
            // card that was passed in.
            if (bRefreshMemberInfo && card.CardId > 0)
            {
                var fresh = await new MemberApi().GetMemberCardById(card.CardId);
                if (fresh != null)
                {
                    card = fresh;
                }
            }
            var consumption = OrderLogic.Consumption;
            // The in-memory order and consumption take the card before the database write below.
            OrderLogic.CardInfo = card;
            consumption.MemberId = card.MemberId;
            consumption.MemberName = card.MemberName;
            consumption.MemberMobile = card.Mobile;
            consumption.CardId = card.CardId;

            // These values are read into locals so the update expression below captures plain
            // values rather than members of the card object.
            long cid = consumption.Id;
            long memberId = card.MemberId;
            long cardId = card.CardId;
            long cardTypeId = card.CardTypeId;
            string cardTypeName = card.CardTypeName;
            long levelId = card.MemberRankId;
            string levelName = card.LevelName;
            string memberName = card.MemberName;
            string cardNo = card.CardFaceNo;
            string mobile = card.Mobile;
            // The whole card is stored as JSON in CardExtra, keeping a snapshot of the card as it
            // was at login.
            string cardExtra = JsonConvert.SerializeObject(card);
            var now = DateTime.Now;
            var db = Db;
            // The row update and the operation log commit or fail together; a failure becomes a
            // MessageException carrying the transaction's error message.
            var result = await db.UseTranAsync(async () =>
            {
                await db.Updateable<PosConsumptionInfo>()
                    .SetColumns(t => new PosConsumptionInfo
                    {
                        MemberId = memberId,
                        CardId = cardId,
                        CardTypeId = cardTypeId,
                        CardTypeName = cardTypeName,
                        LevelId = levelId,
                        LevelName = levelName,
                        MemberName = memberName,
                        CardNo = cardNo,
                        MemberMobile = mobile,
                        CardExtra = cardExtra,
                        ModifiedOn = now
                    })
                    .Where(t => t.Id == cid).ExecuteCommandAsync();
                // When no service context or user is present, the log gets staff id 0 and a null
                // name.
                var user = Infrastructure.ServiceContext.Current?.User;
                await AddOperationLogAsync(db, consumption, LogOperationType.MemberLogin, "会员登录",
                    $"会员{memberName}（{cardNo}）登录，方式：{loginType.GetDescription()}", user?.StaffId ?? 0, user?.DisplayName, 0, null);
            });
            if (!result.IsSuccess) throw new MessageException("会员登录失败：" + result.ErrorMessage);
        }

        #endregion

        #region 会员卡储值支付

        /// <summary>
        /// 会员卡储值支付：先扣本金再扣赠送余额（云端扣款），记一笔支付（本金计入收入），订单的会员卡余额相应减少；
        /// 记账失败时退回扣款
        /// </summary>
        public async Task MemberPay(MemberCardPayParamVModel param, BiPaymentPatternInfo payment = null)
        {
            if (param == null) throw new MessageException("参数错误");
            var card = param.Card ?? OrderLogic.CardInfo ?? throw new MessageException("请先登录会员");
            CheckPayAmount(param.Amount);
            // Principal is used first, capped at the card's principal balance with a negative
            // balance counted as 0; the rest must come from the gift balance. Example: amount 100,
            // Money 70, PresentMoney 50 gives principal 70 and gift 30; with PresentMoney 20 the
            // payment is refused.
            decimal principal = Math.Min(param.Amount, Math.Max(0, card.Money));
            decimal gift = param.Amount - principal;
            if (gift > card.PresentMoney) throw new MessageException("会员卡余额不足");

            // When the caller passes no payment pattern, the stored-value pattern is looked up.
            payment ??= FindPayment(PaymentPatternType.MemberStoreValue);
            var pay = NewPayData(payment, PaymentPatternType.MemberStoreValue, "会员卡", param.Amount, param.OperatorId, param.OperatorName);
            FillCard(pay, card);
            pay.PaymentAccountType = (long)OnlinePaymentAccountType.VIPCARDPatternBalancePay;
            pay.PrincipalPaidAmount = principal;
            pay.GiftPaidAmount = gift;
            // Only the principal part counts as income; the gift part is kept separately in
            // GiftPaidAmount.
            pay.PaidIncomeAmount = principal;
            pay.AuthId = param.AuthId;
            pay.AuthName = param.AuthName;

            // The cloud debit happens before the payment is saved; DebitBalanceAndSavePayAsync
            // returns the money if saving throws.
            await DebitBalanceAndSavePayAsync(card.CardId, principal, gift, pay, "消费");
            // Local counters change only after debit and save both succeed. Continuing the
            // example, Money drops by 70, PresentMoney by 30 and TotalMoney by the full 100.
            card.Money -= principal;
            card.PresentMoney -= gift;
            card.TotalMoney -= param.Amount;
        }

        /// <summary>
        /// 会员卡积分抵扣：云端扣减积分，记一笔积分支付（不计收入），订单的会员卡积分相应减少；记账失败时退回积分
        /// </summary>
        public async Task MemberScorePay(MemberScorePayParamVModel param, BiPaymentPatternInfo payment = null)
        {
            if (param == null) throw new MessageException("参数错误");
            var card = param.Card ?? OrderLogic.CardInfo ?? throw new MessageException("请先登录会员");
            // The score must be positive and no more than the card holds; the money amount is
            // checked separately and is not derived from the score here.
            if (param.UsedScore <= 0) throw new MessageException("使用积分必须大于0");
            if (param.UsedScore > card.Score) throw new MessageException("会员积分不足");
            CheckPayAmount(param.Amount);

            payment ??= FindPayment(PaymentPatternType.MemberScore);
            var pay = NewPayData(payment, PaymentPatternType.MemberScore, "积分抵扣", param.Amount, param.OperatorId, param.OperatorName);
            FillCard(pay, card);
            pay.UsedScore = param.UsedScore;
            // A score payment adds nothing to income or principal.
            pay.PaidIncomeAmount = 0;
            pay.PrincipalPaidAmount = 0;
            pay.AuthId = param.AuthId;
            pay.AuthName = param.AuthName;

            // Points are deducted in the cloud first; the first argument is false for this
            // deduction and true for the return in the failure path below.
            var change = NewScoreChange(card.CardId, param.UsedScore, pay, "积分抵扣");
            var response = await new BalanceChangeService().ScoreChangeAsync(false, change);
            // The trade number returned by the cloud is preferred, falling back to the one on the
            // request; the full response is kept as JSON on the payment.
            pay.PayNo = response.TradeNo ?? change.TradeNo;
            pay.CardExtra = JsonConvert.SerializeObject(response);
            try
            {
                await SavePayAsync(pay);
            }
            catch
            {
                // Saving failed after the points were deducted, so the same points go back with a
                // new change request and the original exception is rethrown.
                await new BalanceChangeService().ScoreChangeAsync(true, NewScoreChange(card.CardId, param.UsedScore, pay, "积分抵扣记账失败退回"));
                throw;
            }
            // The local score is reduced only after the payment is saved.
            card.Score -= param.UsedScore;
        }

        /// <summary>
        /// 礼品卡支付：礼品卡须正常且未过期，先扣本金再扣赠送余额（云端扣款），记一笔礼品卡支付；记账失败时退回扣款
        /// </summary>
        public async Task GiftCardPay(GiftCardPayParamVModel param, BiPaymentPatternInfo payment = null)
        {
            // A null parameter and a missing gift card both give the same message.
            var giftCard = param?.GiftCard ?? throw new MessageException("请选择礼品卡");
            if (giftCard.CardId <= 0) throw new MessageException("礼品卡参数错误");
            if (giftCard.CardStatus != MemCardStatus.正常) throw new MessageException("礼品卡状态异常，不能支付");
            // A default ExpiredDate means no expiry; any other date already past rejects the card.
            if (giftCard.ExpiredDate != default && giftCard.ExpiredDate < DateTime.Now) throw new MessageException("礼品卡已过期");
            CheckPayAmount(param.Amount);
            // Same principal-first split as the member card: amount 100, Money 40, PresentMoney 80
            // gives principal 40 and gift 60.
            decimal principal = Math.Min(param.Amount, Math.Max(0, giftCard.Money));
            decimal gift = param.Amount - principal;
            if (gift > giftCard.PresentMoney) throw new MessageException("礼品卡余额不足");

            payment ??= FindPayment(PaymentPatternType.GiftCardPay);
            var pay = NewPayData(payment, PaymentPatternType.GiftCardPay, "礼品卡", param.Amount, param.OperatorId, param.OperatorName);
            // Gift card fields are filled here rather than through FillCard, so member name and
            // mobile are left unset on the payment.
            pay.IsGiftCard = 1;
            pay.CardId = giftCard.CardId;
            pay.CardNo = giftCard.CardFaceNo;
            pay.CardTypeName = giftCard.TemplateName;
            pay.MemberId = giftCard.MemberId;
            pay.PaymentAccountType = (long)OnlinePaymentAccountType.BUSINESSGIFTCARDPayPatternPayType;
            pay.PrincipalPaidAmount = principal;
            pay.GiftPaidAmount = gift;
            pay.PaidIncomeAmount = principal;
            pay.AuthId = param.AuthId;
            pay.AuthName = param.AuthName;

            await DebitBalanceAndSavePayAsync(giftCard.CardId, principal, gift, pay, "礼品卡消费");
            // ActualMoney is reduced by the whole amount, like TotalMoney on a member card.
            giftCard.Money -= principal;
            giftCard.PresentMoney -= gift;
            giftCard.ActualMoney -= param.Amount;
        }

        /// <summary>
        /// 云端扣减卡余额（本金、赠送）并记下这笔支付；记账失败时退回扣款
        /// </summary>
        private async Task DebitBalanceAndSavePayAsync(long cardId, decimal principal, decimal gift, ConsumptionPayData pay, string remark)
        {
            // The deduction is sent as a member expense; the return below uses the stored-value
            // business type with the same principal and gift.
            var change = NewBalanceChange(cardId, principal, gift, pay, BusinessType.MemberExpensePayment, remark);
            var response = await new BalanceChangeService().BalanceChangeAsync(false, change);
            // PayNo is set before saving; a non-empty PayNo is what later marks this payment as
            // having debited a card balance when revoking or refunding.
            pay.PayNo = response.TradeNo ?? change.TradeNo;
            pay.CardExtra = JsonConvert.SerializeObject(response);
            try
            {
                await SavePayAsync(pay);
            }
            catch
            {
                // Saving failed after the debit, so principal and gift are credited back with a
                // remark noting the failed booking, and the original exception is rethrown.
                await new BalanceChangeService().BalanceChangeAsync(true, NewBalanceChange(cardId, principal, gift, pay, BusinessType.Member_Balance_Stored, remark + "记账失败退回"));
                throw;
            }
        }

        /// <summary>
        /// 支付记录写入会员卡信息
        /// </summary>
        private static void FillCard(ConsumptionPayData pay, CardVModel card)
        {
            // Only identity fields are copied; card balances are never written onto the payment.
            pay.CardId = card.CardId;
            pay.CardNo = card.CardFaceNo;
            pay.CardTypeId = card.CardTypeId;
            pay.CardTypeName = card.CardTypeName;
            pay.MemberId = card.MemberId;
            pay.MemberName = card.MemberName;
            pay.MemberMobile = card.Mobile;
        }

        /// <summary>
        /// 会员卡余额变动参数（本金、赠送），业务单号为消费单Id
        /// </summary>
        private MemberCardBalanceChangeParamModel NewBalanceChange(long cardId, decimal principal, decimal gift, ConsumptionPayData pay, BusinessType businessType, string remark)
        {
            // Both OperationAmount and PayActualAmount are principal plus gift, BusinessId ties
            // the change to this consumption, and the remark is prefixed with the order's serial
            // number.
            return new MemberCardBalanceChangeParamModel
            {
                CardId = cardId,
                SelfBalance = principal,
                GiveBalance = gift,
                BusinessId = OrderLogic.Consumption.Id,
                BusinessType = businessType,
                PaymentPatternId = pay.PaymentPatternId,
                PaymentPatternName = pay.PaymentName,
                PaymentPatternType = (int)pay.PaymentPatternType,
                PaymentAccountType = pay.PaymentAccountType,
                OperationAmount = principal + gift,
                PayActualAmount = principal + gift,
                Remark = $"消费单{OrderLogic.Consumption.SerialNumber}{remark}"
            };
        }

        /// <summary>
        /// 会员卡积分变动参数，业务单号为消费单Id
        /// </summary>
        private MemberCardScoreChangeParamModel NewScoreChange(long cardId, decimal score, ConsumptionPayData pay, string remark)
        {
            // The amounts come from the payment's PaidAmount, so the cloud receives the money
            // value of the points as well as the point count.
            return new MemberCardScoreChangeParamModel
            {
                CardId = cardId,
                Score = score,
                BusinessId = OrderLogic.Consumption.Id,
                PaymentPatternId = pay.PaymentPatternId,
                PaymentPatternName = pay.PaymentName,
                PaymentPatternType = (int)pay.PaymentPatternType,
                OperationAmount = pay.PaidAmount,
                PayActualAmount = pay.PaidAmount,
                Remark = $"消费单{OrderLogic.Consumption.SerialNumber}{remark}"
            };
        }

        #endregion

        #region 会员卡支付校验

        /// <summary>
        /// 会员卡储值支付是否需要验证密码（会员业务设置要求储值支付验证密码，且订单已登录会员）
        /// </summary>
        /// <param name="payAmount">本次支付金额</param>
        /// <param name="isFreeCheckAmountPay">金额在免密限额内（免验证密码，改由操作员授权）</param>
        /// <param name="forceCheckMemberPwd">须以会员卡密码验证（卡已设置密码）</param>
        public bool CardPayNeedCheckPassword(decimal payAmount, out bool isFreeCheckAmountPay, out bool forceCheckMemberPwd)
        {
            // Both outputs are cleared first so every return path leaves them defined.
            isFreeCheckAmountPay = false;
            forceCheckMemberPwd = false;
            var card = OrderLogic?.CardInfo;
            var setting = DataCache.Instance.MemberConfig;
            // No password is needed when no card is logged in, there is no member configuration,
            // or the setting is off.
            if (card == null || setting == null || !setting.IsCardPayNeedPassword)
            {
                return false;
            }
            // The free limit applies only when positive. Example: limit 50 and a payment of 50
            // returns false with isFreeCheckAmountPay set; 50.01 goes on to require a password.
            if (setting.CardPayFreeCheckAmount > 0 && payAmount <= setting.CardPayFreeCheckAmount)
            {
                isFreeCheckAmountPay = true;
                return false;
            }
            // Only a CardDetailVModel marked as having an empty password avoids forcing the card
            // password; any other card type forces it.
            forceCheckMemberPwd = !(card is CardDetailVModel detail && detail.IsEmptyPwd);
            return true;
        }

        /// <summary>
        /// 不允许会员卡支付的菜品金额：会员卡种的消费规则限定了菜品（菜品/规格、菜品分类）时，
        /// 订单中不在限定范围内的已点菜品金额；没有登录会员或卡种没有限定菜品时为 0
        /// </summary>
        /// <param name="card">会员卡，不传时用订单登录的会员卡</param>
        public decimal GetNotAllowCardPayDishAmount(CardVModel card = null)
        {
            card ??= OrderLogic?.CardInfo;
            // With no card, or a card without a card type, nothing is excluded.
            if (card == null || card.CardTypeId <= 0)
            {
                return 0;
            }
            long cardTypeId = card.CardTypeId;
            var db = Db;
            // Only consumption rules in the normal sync status count.
            var ruleIds = db.Queryable<MemCardTypeConsumeRuleInfo>()
                .Where(t => t.CardTypeId == cardTypeId && t.StatusCode == SyncStatusNormal)
                .Select(t => t.Id).ToList();
            if (ruleIds.Count == 0)
            {
                return 0;
            }
            // Dish maps are loaded for the card type, then filtered in memory to the active rule
            // ids.
            var maps = db.Queryable<MemCardTypeConsumeRuleDishMapInfo>()
                .Where(t => t.CardTypeId == cardTypeId)
                .ToList()
                .Where(t => ruleIds.Contains(t.ConsumeRuleId))
                .ToList();
            // A card type with active rules but no mapped dishes or categories does not restrict
            // anything.
            if (maps.Count == 0)
            {
                return 0;
            }
            // An item is allowed when a dish map matches its item id and either has no spec
            // (SpecId zero or less) or the same spec, or when a category map matches its item
            // type.
            bool Allowed(OrderItemData item) => maps.Any(m =>
                (m.DataType == (int)DataType.Dish && m.DataId == item.ItemId && (m.SpecId <= 0 || m.SpecId == item.SpecId))
                || (m.DataType == (int)DataType.Category && m.DataId == item.ItemTypeId));
            // Returned items are skipped. Example: items of 30 and 20 where only the 30 item is
            // mapped gives 20.
            return OrderLogic.OrderItems
                .Where(t => t.IsReturn == 0 && !Allowed(t))
                .Sum(t => t.TotalActualAmount);
        }

        #endregion
    }
}
