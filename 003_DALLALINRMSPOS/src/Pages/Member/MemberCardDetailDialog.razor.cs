/*
 * Shows one member card's details in a dialog, with tabs for coupons, equity cards, consumption
 * and gift cards, and mirrors the data to a secondary screen. On init it loads the card by CardId.
 * Only if that succeeds does it load coupons and equity cards, since both queries read the loaded
 * card's ids. Each load sends the card, and later the merged coupon list, on the
 * "MEMBER_DETIAL_SCREEN_EVENT" message, and disposal sends an empty model on the same key. Buttons
 * open recharge, coupon, equity card and tag dialogs, and the recharge and tag actions refresh the
 * card afterwards.
 */
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using DALLALIN.RMS.Business.Apis;
using DALLALIN.RMS.Common;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.POS.Components;
using DALLALIN.RMS.POS.Cores.Models;
using DALLALIN.RMS.POS.Pages.Member.EquitiesCard;
using DALLALIN.RMS.POS.Pages.Member.Recharge;
using DALLALIN.RMS.Business;
using DALLALIN.RMS.Models.ParamModel.Member;
using DALLALIN.RMS.Models.ResponseModel.Member;
using EventsManager = DALLALIN.RMS.Common.EventsManager;

namespace DALLALIN.RMS.POS.Pages.Member
{
    public partial class MemberCardDetailDialog
    {
        [Parameter]
        public bool ShowLogout { get; set; } = false;

        /// <summary>
        /// Card to show. It is passed to GetMemberCardById on init; later refreshes use the loaded
        /// card's own CardId instead.
        /// </summary>
        [Parameter]
        public long CardId { get; set; } = 0;

        /// <summary>
        /// Only when a handler is bound does OnLogout do anything.
        /// </summary>
        [Parameter]
        public EventCallback MemberLogout { get; set; }

        Tab CurrentTab { get; set; } = Tab.Coupon;

        /// <summary>
        /// Stays null if the card lookup returns nothing, and the coupon, equity and tag actions
        /// depend on it being set.
        /// </summary>
        DALLALIN.RMS.BusinessLogicCommon.Models.CardDetailVModel CurrentMemberCard { get; set; } = null;

        /// <summary>
        /// Starts empty rather than null because LoadCouponList appends merged entries to it
        /// instead of replacing it.
        /// </summary>
        List<MemberCouponListResponse> CouponList { get; set; } = new List<MemberCouponListResponse>();

        List<MemberEquitiesCardListResponse> EquitiesCardList { get; set; } = null;

        List<DALLALIN.RMS.BusinessLogicCommon.Models.GiftCardVModel> GiftCardList { get; set; } = null;

        private enum Tab
        {
            Coupon = 1,
            EquitiesCard = 2,
            Consume = 3,
            GiftCard = 4
        }

        /// <summary>
        /// The null check is required: LoadCouponList and LoadEquitiesCardList dereference
        /// CurrentMemberCard without checking it.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            await LoadMemberCard();
            if (CurrentMemberCard != null)
            {
                await LoadCouponList();
                await LoadEquitiesCardList();
            }
            await base.OnInitializedAsync();
        }

        public override ValueTask DisposeAsync()
        {
            // Sends a model with no card so the secondary screen drops the member details when
            // this dialog goes away.
            EventsManager.MsgEvent.Send("MEMBER_DETIAL_SCREEN_EVENT", new DoubleScreenMemberDetailMsgVModel());
            return base.DisposeAsync();
        }

        private async Task LoadMemberCard()
        {
            await InvokeInLoadingWithLoadingTimer(async () =>
            {
                CurrentMemberCard = await new MemberApi().GetMemberCardById(CardId);
                // The screen message goes out even when the card is null, in which case the gift
                // card query is skipped and GiftCardList keeps its previous value.
                EventsManager.MsgEvent.Send("MEMBER_DETIAL_SCREEN_EVENT", new DoubleScreenMemberDetailMsgVModel
                {
                    ActionType = 1,
                    CardInfo = CurrentMemberCard
                });

                // 加载会员礼品卡
                if (CurrentMemberCard != null)
                {
                    var giftCards = await new MemberApi().GetMemberGiftCards(new QueryMemberGiftCardListParamModel
                    {
                        MemberId = CurrentMemberCard.MemberId
                    });
                    GiftCardList = giftCards;
                }
            });
        }

        private async Task LoadCouponList()
        {
            await InvokeInLoadingWithLoadingTimer(async () =>
            {
                // 加载优惠券列表
                var list = await new MemberApi().GetMemberCoupons(CurrentMemberCard.MemberId);

                // 根据CouponTemplateRecordId按分组合并优惠券并统计张数
                var couponTemplateRecords = DataCache.Instance.CouponTemplateRecord;

                // Merges coupons by the template's GroupId. Coupons whose template record is not
                // in DataCache are dropped. The first coupon of a group becomes the list entry
                // with Count 1, and later ones only raise that Count. For example, coupons in
                // groups A, A, B give two entries: A with Count 2 and B with Count 1.
                foreach (var item in list)
                {
                    var couponTemplate = couponTemplateRecords.FirstOrDefault(m => m.CouponTemplateRecordId == item.CouponTemplateRecordId);
                    if (couponTemplate == null)
                    {
                        continue;
                    }
                    var addCoupon = CouponList.FirstOrDefault(m => m.GroupId == couponTemplate.GroupId);
                    if (addCoupon != null)
                    {
                        addCoupon.Count += 1;
                        continue;
                    }
                    // GroupId and the rule config are copied onto the kept item so that later
                    // items in this loop can find it by GroupId.
                    item.GroupId = couponTemplate.GroupId;
                    item.PreferentialRuleConfig = couponTemplate.PreferentialConfig;
                    item.Count = 1;
                    CouponList.Add(item);
                }

                // 发送消息给副屏显示
                EventsManager.MsgEvent.Send("MEMBER_DETIAL_SCREEN_EVENT", new DoubleScreenMemberDetailMsgVModel
                {
                    ActionType = 1,
                    CardInfo = CurrentMemberCard,
                    Coupons = CouponList
                });
            });
        }

        private async Task LoadEquitiesCardList()
        {
            await InvokeInLoadingWithLoadingTimer(async () =>
            {
                // The query uses the loaded card's CardId, not the CardId parameter.
                var list = await new MemberApi().GetMemberEquitiesCards(new QueryMemberEquitiesCardListParamModel
                {
                    CardId = this.CurrentMemberCard.CardId
                });
                EquitiesCardList = list;
            });
        }

        /// <summary>
        /// Switching tabs only changes CurrentTab and loads nothing.
        /// </summary>
        private async Task OnChangeTab(Tab tab)
        {
            CurrentTab = tab;
            await Task.CompletedTask;
        }

        private async Task OnLogout()
        {
            if (!MemberLogout.HasDelegate)
            {
                return;
            }

            // Anything other than Yes, including a dismissed dialog, cancels the logout.
            var confirm = await AlertDialog.ShowConfirm("确定要退出登录吗？", "操作提示", true);

            if (confirm != DialogResult.Yes)
            {
                return;
            }

            // The dialog is closed before the logout callback runs, so the parent acts once the
            // dialog is gone.
            await Close();
            await MemberLogout.InvokeAsync();
        }

        private async Task GoMemberCardRecharge()
        {
            var compOption = new DialogCompOption
            {
                Title = "充值",
                Size = BootstrapBlazor.Components.Size.Large,
                ComponentParamters = new Dictionary<string, object?>
                {
                    [nameof(MemberRechargeDialog.CurrentMemberCard)] = CurrentMemberCard
                }
            };

            var result = await AlertDialog.ShowDialog<MemberRechargeDialog, MemberRechargeDialogResult>(compOption);

            // A null result or a failed recharge leaves the shown card unchanged.
            if (result is not null && result.IsSuccess)
            {
                // This refresh re-reads only the card. It does not reload gift cards or send a
                // screen message, unlike LoadMemberCard.
                await InvokeInLoading(async () => { CurrentMemberCard = await new MemberApi().GetMemberCardById(CurrentMemberCard.CardId); });
            }
        }

        private async Task GoCouponDetail(MemberCouponListResponse item)
        {
            var compOption = new DialogCompOption
            {
                Title = "优惠券详情",
                Size = BootstrapBlazor.Components.Size.Large,
                ComponentParamters = new Dictionary<string, object?>
                {
                    [nameof(CouponTemplateDetailDialog.CouponTemplateRecordId)] = item.CouponTemplateRecordId
                }
            };

            // The returned value is not used, so the detail dialog is view-only from here.
            await AlertDialog.ShowDialog<CouponTemplateDetailDialog, bool>(compOption);
        }

        private async Task GoEquitiesCardDetail(MemberEquitiesCardListResponse item)
        {
            var compOption = new DialogCompOption
            {
                Title = "权益卡详情",
                Size = BootstrapBlazor.Components.Size.Large,
                ComponentParamters = new Dictionary<string, object?>
                {
                    [nameof(EquitiesCardDetailDialog.EquitiesCardId)] = item.EquitiesCardId
                }
            };

            await AlertDialog.ShowDialog<EquitiesCardDetailDialog, bool>(compOption);
        }

        /// <summary>
        /// 管理标签
        /// </summary>
        /// <returns></returns>
        private async Task OnManageTags()
        {
            if (CurrentMemberCard == null) return;

            var compOption = new DialogCompOption
            {
                Title = $"管理标签 - {CurrentMemberCard.MemberName}",
                Size = BootstrapBlazor.Components.Size.Medium,
                ComponentParamters = new Dictionary<string, object?>
                {
                    [nameof(MemberTagManageDialog.MemberId)] = CurrentMemberCard.MemberId,
                    [nameof(MemberTagManageDialog.CardId)] = CurrentMemberCard.CardId
                }
            };

            // The dialog's result decides whether the card is reloaded.
            var result = await AlertDialog.ShowDialog<MemberTagManageDialog, DialogResult>(compOption);

            // 重新加载会员卡详情以获取最新标签
            if (result == DialogResult.Yes)
            {
                // LoadMemberCard also resends the card to the secondary screen and reloads gift
                // cards, but coupons and equity cards are left as they were.
                await LoadMemberCard();
            };
        }
    }
}
