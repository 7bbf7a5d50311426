/*
 * Shows the details of one physical card passed in as CardDetail and lets the operator bind a
 * member to a sold card by mobile number. BuildRenderTree draws a header with the card type, name,
 * face number and fee, then three amounts. Only for cards whose SalesStatus is Sold does it add a
 * block with member binding, order number, sale time and channel. Typing in the bind input stores
 * the text in _phone, and the bind button runs OnBindMember, which checks the operator's right,
 * looks the member up by that number and replaces CardDetail with the card returned by the bind
 * call. OnSaveExternalCardNumber saves the _externalCardNumber copy and writes it back to
 * CardDetail only when the API reports success.
 */
using System;
using System.Threading.Tasks;

using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

using DALLALIN.RMS.Business.Apis;
using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.BusinessLogicCommon.Enums.Member;
using DALLALIN.RMS.Common;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Models.ParamModel.Member;
using DALLALIN.RMS.Models.ResponseModel.Member;
using DALLALIN.RMS.Models.ViewModels;
using Role = DALLALIN.RMS.BusinessLogicCommon.Enums.Role;

namespace DALLALIN.RMS.POS.Pages.Member.PhysicalCardPage
{
    /// <summary>
    ///  实体卡详情页面
    /// </summary>
    public class PhysicalCardInfoPage : POS.Components.Cores.BasePage
    {
        /// <summary>
        /// 卡详情参数
        /// </summary>
        [Parameter]
        public PhysicalCardDetailResponse CardDetail { get; set; }

        /// <summary>
        /// Working copy of the external card number, seeded from CardDetail in OnInitializedAsync,
        /// so edits stay apart from CardDetail until a save succeeds.
        /// </summary>
        private string _externalCardNumber;

        /// <summary>
        /// CardDetail must already be set by the parent when this runs, because its
        /// ExternalCardNumber is read directly here.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            _externalCardNumber = CardDetail.ExternalCardNumber;
            await base.OnInitializedAsync();
        }

        private async Task OnSaveExternalCardNumber()
        {
            // The API call and the success message both run inside the base page's
            // InvokeInLoading.
            await InvokeInLoading(async () =>
            {
                var info = await new MemberApi().SaveExternalCardNumber(new SaveExternalCardNumberParam()
                {
                    CardId = CardDetail.CardId,
                    ExternalCardNumber = _externalCardNumber
                });
                // Only a true result copies the saved number into CardDetail and shows the
                // message; a false result leaves CardDetail unchanged and shows nothing from this
                // method.
                if (info)
                {
                    CardDetail.ExternalCardNumber = _externalCardNumber;
                    await AlertDialog.ShowInfoMessage("外部卡号保存成功！");
                }
            });
        }

        /// <summary>
        /// Mobile number typed into the bind input; it is written by the input's ValueChanged
        /// callback and read by OnBindMember.
        /// </summary>
        private string _phone;

        private async Task OnBindMember()
        {
            // Binding is gated by the PHYSICAL_CARD_BIND_MEMBER_001 operation right; if
            // RightVerifyPower returns false, the method returns before any lookup or bind call is
            // made.
            if (!await RightVerifyPower(Role.PosOperateType.PHYSICAL_CARD_BIND_MEMBER_001))
            {
                return;
            }

            await InvokeInLoading(async () =>
            {
                var memnerInfo = await new MemberApi().GetMemberByMobile(_phone);
                // When no member matches the typed number, the method stops here with an error
                // message and never calls the bind API.
                if (memnerInfo == null)
                {
                    await AlertDialog.ShowErrorMessage("会员不存在！");
                    return;
                }

                var info = await new MemberApi().PhysicalCardBindMember(CardDetail.CardId, memnerInfo.MemberId);

                // The bind call returns card detail; replacing CardDetail with it makes the next
                // render work from the card as returned, including the MemberId that picks the
                // bound or unbound branch. A null result leaves the page as it was.
                if (info != null)
                {
                    CardDetail = info;
                    await AlertDialog.ShowInfoMessage("会员绑定成功！");
                }
            });
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Sequence numbers are fixed literals per source position, as Blazor's render-tree
            // diffing expects. The two member branches use separate ranges, 59–74 for unbound and
            // 75–80 for bound, so frames from one branch are not matched against the other.
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "card-detail-info");
            builder.AddAttribute(2, "data-flag", "PhysicalCardInfoPage");

            // 卡主信息
            builder.OpenElement(3, "div");
            // SalesStatusClass is appended to the main-info class, so the card's sales status can
            // restyle the whole header block.
            builder.AddAttribute(4, "class", "main-info " + CardDetail.SalesStatusClass);

            builder.OpenElement(5, "div");
            builder.AddAttribute(6, "class", "main-info__type-tag card-type-tag");
            // The card type is shown through GetDescription on the enum value rather than its
            // name.
            builder.AddContent(7, CardDetail.Type.GetDescription());
            builder.CloseElement();

            builder.OpenElement(8, "div");
            builder.AddAttribute(9, "class", "main-info__left");

            builder.OpenElement(10, "div");
            builder.AddAttribute(11, "class", "main-info__row");
            builder.OpenElement(12, "div");
            builder.AddAttribute(13, "class", "main-info__row-main");
            builder.OpenElement(14, "div");
            builder.AddAttribute(15, "class", "main-info__name");
            builder.AddContent(16, CardDetail.CardName);
            builder.CloseElement();
            builder.OpenElement(17, "div");
            builder.AddAttribute(18, "class", "main-info__no");
            builder.AddContent(19, CardDetail.CardFaceNum);
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(20, "<div class=\"main-info__statu\"></div>");
            builder.CloseElement();

            builder.OpenElement(21, "div");
            builder.AddAttribute(22, "class", "main-info__info");
            builder.OpenElement(23, "div");
            builder.AddAttribute(24, "class", "main-info__field");
            builder.AddMarkupContent(25, "<span>工本费：</span>");
            builder.OpenElement(26, "span");
            builder.AddAttribute(27, "class", "b-cn-money");
            // NominalFee is added as-is, without the two-decimal formatting applied to the amounts
            // below.
            builder.AddContent(28, CardDetail.NominalFee);
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            builder.CloseElement();

            // 金额信息
            builder.OpenElement(29, "div");
            builder.AddAttribute(30, "class", "main-info__control");

            builder.OpenElement(31, "div");
            builder.AddAttribute(32, "class", "main-info__amount-item");
            builder.OpenElement(33, "div");
            builder.AddAttribute(34, "class", "main-info__amount-value");
            builder.OpenElement(35, "span");
            builder.AddAttribute(36, "class", "b-cn-moeny");
            // Amounts use the F2 format, so for example 12.5 is shown as 12.50 and 3 as 3.00; the
            // same applies to the principal and gift amounts.
            builder.AddContent(37, CardDetail.Balance.ToString("F2"));
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(38, "<div class=\"main-info__amount-label\">卡内余额</div>");
            builder.CloseElement();

            builder.OpenElement(39, "div");
            builder.AddAttribute(40, "class", "main-info__amount-item");
            builder.OpenElement(41, "div");
            builder.AddAttribute(42, "class", "main-info__amount-value");
            builder.OpenElement(43, "span");
            builder.AddAttribute(44, "class", "b-cn-moeny");
            builder.AddContent(45, CardDetail.SelfBalance.ToString("F2"));
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(46, "<div class=\"main-info__amount-label\">本金金额</div>");
            builder.CloseElement();

            builder.OpenElement(47, "div");
            builder.AddAttribute(48, "class", "main-info__amount-item");
            builder.OpenElement(49, "div");
            builder.AddAttribute(50, "class", "main-info__amount-value");
            builder.OpenElement(51, "span");
            builder.AddAttribute(52, "class", "b-cn-moeny");
            builder.AddContent(53, CardDetail.GiveBalance.ToString("F2"));
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(54, "<div class=\"main-info__amount-label\">赠送金额</div>");
            builder.CloseElement();

            builder.CloseElement();
            builder.CloseElement();

            // 已售出的卡显示其他信息
            if (CardDetail.SalesStatus == CardSalesStatus.Sold)
            {
                // Reached only for Sold cards; for every other status the output ends after the
                // amounts block.
                builder.OpenElement(55, "div");
                builder.AddAttribute(56, "class", "other-info");

                builder.OpenElement(57, "div");
                builder.AddAttribute(58, "class", "other-info__item");
                // A MemberId of 0 means no member is bound, so the number input and bind button
                // are shown. Any other value shows the bound member's mobile instead.
                if (CardDetail.MemberId == 0L)
                {
                    builder.AddMarkupContent(59, "<div class=\"other-info__item-label\">绑定会员：</div>");
                    builder.OpenElement(60, "div");
                    builder.AddAttribute(61, "class", "other-info__item-control");
                    builder.OpenComponent<POS.Components.DallalinInput>(62);
                    builder.AddComponentParameter(63, "Class", "other-info__dallalin-stepper");
                    builder.AddComponentParameter(64, "IsDisabled", false);
                    builder.AddComponentParameter(65, "PlaceHolder", "请输入");
                    builder.AddComponentParameter(66, "InputType", POS.Components.DallalinInput.DallalinInputType.Number);
                    builder.AddComponentParameter(67, "UseInputEvent", true);
                    builder.AddComponentParameter(68, "IsAutoFocus", true);
                    builder.AddComponentParameter(69, "Value", _phone);
                    // The callback is created with this page as receiver, so each change also
                    // re-renders the page. The value stays only in _phone until the bind button is
                    // clicked.
                    builder.AddComponentParameter(70, "ValueChanged", EventCallback.Factory.Create<string>(this, (string value) =>
                    {
                        _phone = value;
                    }));
                    builder.CloseComponent();
                    builder.OpenElement(71, "button");
                    builder.AddAttribute(72, "class", "m-btn m-btn--primary-gradient m-btn--md");
                    // Clicking runs OnBindMember, which reads whatever _phone holds at that
                    // moment.
                    builder.AddAttribute(73, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnBindMember));
                    builder.AddMarkupContent(74, "<span>绑定</span>");
                    builder.CloseElement();
                    builder.CloseElement();
                }
                else
                {
                    builder.AddMarkupContent(75, "<div class=\"other-info__item-label\">已绑会员：</div>");
                    builder.OpenElement(76, "div");
                    builder.AddAttribute(77, "class", "other-info__item-control");
                    builder.OpenElement(78, "span");
                    builder.AddAttribute(79, "class", "other-info__item-value");
                    // The mobile is passed through CommonUtil.HideMoblie before display rather
                    // than shown directly.
                    builder.AddContent(80, CommonUtil.HideMoblie(CardDetail.Mobile));
                    builder.CloseElement();
                    builder.CloseElement();
                }
                builder.CloseElement();

                builder.OpenElement(81, "div");
                builder.AddAttribute(82, "class", "other-info__item");
                builder.AddMarkupContent(83, "<div class=\"other-info__item-label\">关联单号：</div>");
                builder.OpenElement(84, "div");
                builder.AddAttribute(85, "class", "other-info__item-control");
                builder.OpenElement(86, "span");
                builder.AddAttribute(87, "class", "other-info__item-value");
                builder.AddContent(88, CardDetail.OrderNo);
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();

                builder.OpenElement(89, "div");
                builder.AddAttribute(90, "class", "other-info__item");
                builder.AddMarkupContent(91, "<div class=\"other-info__item-label\">出售时间：</div>");
                builder.OpenElement(92, "div");
                builder.AddAttribute(93, "class", "other-info__item-control");
                builder.OpenElement(94, "span");
                builder.AddAttribute(95, "class", "other-info__item-value");
                // The sale time shown here comes from OperateTime, formatted with
                // ToDateHHmmssString.
                builder.AddContent(96, CardDetail.OperateTime.ToDateHHmmssString());
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();

                builder.OpenElement(97, "div");
                builder.AddAttribute(98, "class", "other-info__item");
                builder.AddMarkupContent(99, "<div class=\"other-info__item-label\">出售渠道：</div>");
                builder.OpenElement(100, "div");
                builder.AddAttribute(101, "class", "other-info__item-control");
                builder.OpenElement(102, "span");
                builder.AddAttribute(103, "class", "other-info__item-value");
                // The sale channel is the description of the SourceType enum value.
                builder.AddContent(104, CardDetail.SourceType.GetDescription());
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();

                builder.CloseElement();
            }

            // Closes the outer card-detail-info div opened at the start of the tree.
            builder.CloseElement();
        }
    }
}
