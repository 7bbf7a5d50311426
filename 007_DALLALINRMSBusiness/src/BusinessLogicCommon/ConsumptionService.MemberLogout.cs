/*
 * Takes the member off the open consumption. It refuses if no member is attached or if a
 * successful payment was made with that card. Otherwise it strips member-only promos and coupons
 * from OrderLogic, blanks the member fields, recalculates and persists. The shopping cart is saved
 * first. Then one transaction writes the consumption row, the member columns that the amount logic
 * does not carry, and an operation log. A failed transaction surfaces as a MessageException.
 */
using DALLALIN.RMS.Business.Infrastructure;
using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.Promos.Coupon;
using DALLALIN.RMS.Common.Exceptions;
using DALLALIN.RMS.Models.Entitys;
using DALLALIN.RMS.Models.ViewModels;

namespace DALLALIN.RMS.Business.Services
{
    /// <summary>
    /// 消费单服务：会员退出登录
    /// </summary>
    public partial class ConsumptionService
    {
        #region 会员退出

        /// <summary>
        /// 会员退出登录（MemberLogin 的反向操作）：已有该会员卡的成功支付时不允许退出；
        /// 去掉会员才能享受的优惠（会员价、会员日、会员券、权益卡活动）与会员可用券，订单与消费单清除会员卡信息，
        /// 重算后保存消费单并记录操作日志
        /// </summary>
        public async Task MemberLogout()
        {
            var card = OrderLogic.CardInfo;
            var consumption = OrderLogic.Consumption;
            // A member counts as logged in if either the in-memory card or the stored CardId is
            // set, so a consumption loaded without CardInfo can still be logged out.
            if (card == null && consumption.CardId <= 0)
            {
                throw new MessageException("未登录会员");
            }
            // The card id comes from CardInfo when it is present and otherwise from the
            // consumption row.
            long cardId = card?.CardId ?? consumption.CardId;
            // Pays may be null, and payment lines with no Pay or with CardId 0 are ignored, so
            // only a successful payment on this exact card blocks the logout.
            if ((OrderLogic.Pays ?? new()).Any(t => t.Pay != null && t.Pay.IsSuccessPay && t.Pay.CardId > 0 && t.Pay.CardId == cardId))
            {
                throw new MessageException("会员卡已支付，不能退出登录");
            }

            OrderLogic.ConsumptionPromos ??= new();
            // Every coupon-type promo is removed, not only member coupons, together with member
            // price, member day and any promo tied to an equities card.
            OrderLogic.ConsumptionPromos.RemoveAll(t => t.PromoCode == PromotionCode.MemberPrice
                || t.PromoCode == PromotionCode.MemberDay
                || t.PromoType == OrderPromoType.Coupon
                || t.PromoType == OrderPromoType.MemberCoupon
                || t.EquitiesCardId > 0);
            OrderLogic.MemberCoupons = new List<BaseCouponVModel>();
            // The name and card face number are captured before CardInfo is cleared because the
            // log text needs them. cardNo stays null when only the stored CardId was known.
            string memberName = card?.MemberName ?? consumption.MemberName;
            string cardNo = card?.CardFaceNo;
            OrderLogic.CardInfo = null;
            consumption.MemberId = 0;
            consumption.MemberName = string.Empty;
            consumption.MemberMobile = string.Empty;
            consumption.CardId = 0;
            // Recalculation has to come after the member data is cleared, so that the removed
            // promos no longer count before saving.
            OrderLogic.CalcConsumptionAmount();

            await SaveShopCartAsync();
            long cid = consumption.Id;
            var now = DateTime.Now;
            var user = ServiceContext.Current?.User;
            var db = Db;
            // db is captured once, so the mapper save, the column reset and the log share one
            // connection and one transaction.
            var result = await db.UseTranAsync(async () =>
            {
                await ConsumptionDbMapper.SaveAsync(db, OrderLogic, user?.StaffId ?? 0, user?.DisplayName);
                // 会员登录时写入、金额逻辑中没有的会员卡字段
                await db.Updateable<PosConsumptionInfo>()
                    .SetColumns(t => new PosConsumptionInfo
                    {
                        MemberId = 0,
                        CardId = 0,
                        CardTypeId = 0,
                        CardTypeName = string.Empty,
                        LevelId = 0,
                        LevelName = string.Empty,
                        MemberName = string.Empty,
                        CardNo = string.Empty,
                        MemberMobile = string.Empty,
                        CardExtra = string.Empty,
                        ModifiedOn = now
                    })
                    .Where(t => t.Id == cid).ExecuteCommandAsync();
                await AddOperationLogAsync(db, consumption, LogOperationType.MemberLogout, "会员退出",
                    $"会员{memberName}（{cardNo}）退出登录", user?.StaffId ?? 0, user?.DisplayName, 0, null);
            });
            if (!result.IsSuccess) throw new MessageException("会员退出失败：" + result.ErrorMessage);
        }

        #endregion
    }
}
