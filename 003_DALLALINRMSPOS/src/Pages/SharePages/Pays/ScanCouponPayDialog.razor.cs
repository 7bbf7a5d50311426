/*
 * Shows a dialog where a coupon code is scanned or typed, looks the coupon up, and closes with the
 * coupon and a member card. Scans arrive through OnScanReceive and OnScanInput, while typed codes
 * come from Enter or the confirm button through OnEnter. Both paths end in Submit, which the
 * isSubmited flag and the locker semaphore keep to one run at a time. If a member card was passed
 * in through CardInfo, the coupon must belong to that member. Otherwise the coupon owner's cards
 * are loaded, the user picks one if there are several, and it is fetched by id before closing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using DALLALIN.RMS.Business.Apis;
using DALLALIN.RMS.BusinessLogicCommon.Models;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.Promos.Coupon;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.POS.Components;
using DALLALIN.RMS.POS.Components.Cores;
using DALLALIN.RMS.POS.WinForms.Controls;

namespace DALLALIN.RMS.POS.Pages.SharePages.Pays
{
    public class ScanCouponPayDialog : BaseDialog<ScanCouponPayDialogResult>
    {
        // 卡片
        [Parameter]
        public CardDetailVModel CardInfo { get; set; } = null;

        /// <summary>
        /// 输入的优惠券码或券号
        /// </summary>
        private string couponNo = string.Empty;

        /// <summary>
        /// Set by the reference capture in BuildRenderTree, so it is null until the first render
        /// has finished. OnAfterRenderAsync and OnBeforSendKey use it to move focus back to the
        /// input.
        /// </summary>
        private DallalinInput inputComp;

        /// <summary>
        /// Overridden to true alongside OnScanReceive, so scanned values reach this dialog.
        /// </summary>
        protected override bool HandleScanReceive => true;

        /// <summary>
        /// Set at the start of Submit and cleared only by its final callback, so any call made
        /// while a submission is running returns at once.
        /// </summary>
        private bool isSubmited = false;
        /// <summary>
        /// True only while a scan is being processed, so OnEnter cannot start a second submission
        /// from the typed text at the same time.
        /// </summary>
        private bool isDisabledEnter = false;
        /// <summary>
        /// Has a single slot, so only one Submit body runs at a time. It is released in the same
        /// final callback that clears isSubmited.
        /// </summary>
        private SemaphoreSlim locker = new SemaphoreSlim(1, 1);

        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            await base.OnAfterRenderAsync(firstRender);
            if (firstRender)
            {
                // The short wait lets the captured input reference and its element settle before
                // focus is requested.
                await Task.Delay(100);
                if (inputComp != null)
                {
                    await inputComp.FocusAsync();
                }
            }
        }

        private async Task OnBeforSendKey()
        {
            // 如果没有焦点，先获取焦点，然后再输入
            await base.Invoke(async () =>
            {
                // Calls a JS function that reports whether a text field has focus. The keypad's
                // keys only reach the input when it is focused, so focus is moved there if needed.
                var isFocus = await JSRuntime.InvokeAsync<bool>("isTextFoucs");
                if (!isFocus)
                {
                    await inputComp.FocusAsync();
                }
            });

        }

        /// <summary>
        /// 接受扫码数据
        /// </summary>
        protected override async Task OnScanReceive(string scanValue, bool isFromRegisterDevice)
        {
            try
            {
                // The reset sits in finally, so Enter is re-enabled even if the lookup throws.
                isDisabledEnter = true;
                await OnScanInput(scanValue);
            }
            finally
            {
                isDisabledEnter = false;
            }

        }

        private async Task OnScanInput(string value)
        {
            // Input that is null, whitespace or shorter than 10 characters is dropped without a
            // message. Codes of 10 to 17 characters get an error. For example, a 12-character scan
            // shows the error and an 8-character one is ignored.
            if (value.IsNullOrWhiteSpace() || value.Length < 10) return;
            if (value.Length < 18)
            {
                await AlertDialog.ShowErrorMessage("无法识别的券码");
                return;
            }

            await base.InvokeInLoading(async () =>
            {
                await InvokeAsync(async () =>
                {
                    StateHasChanged();
                    await Task.Delay(10);
                    await Submit(value);
                });
            }, "验证中，请稍候...", null, null, 0);
        }

        private async Task OnEnter()
        {
            // Blocks typed submission while a scan is in progress.
            if (isDisabledEnter) return;
            await Submit(couponNo);
        }

        /// <summary>
        /// Typed codes only need 15 trimmed characters here, while scans must already have 18 from
        /// OnScanInput. So a typed 16-character code is looked up, but a scanned one is rejected.
        /// </summary>
        public async Task Submit(string code)
        {
            if (isSubmited) return;
            isSubmited = true;
            await base.Invoke(async () =>
            {
                await locker.WaitAsync();
                await Task.Delay(50);
                // Checks the flag again after the lock and delay, so a call whose flag was cleared
                // while it waited does nothing.
                if (isSubmited == false) return;
                if (code.Trim().Length < 15)
                {
                    await AlertDialog.ShowErrorMessage("券码错误");
                    return;
                }
                var coupon = await InvokeInLoadingWithLoadingTimer(async () =>
                {
                    // A null result means the code is unknown, and the dialog stays open after the
                    // message.
                    var result = await new CouponApi().QueryByNo(code);
                    if (result == null)
                    {
                        await AlertDialog.ShowErrorMessage("券码不存在或无效的券码");
                    }
                    return result;
                }, "加载中，请稍候...", null, null, 200);

                if (coupon == null) return;

                // 存在会员券，检测会员券和会员是否一致
                if (this.CardInfo != null)
                {
                    // Coupons tied to a logged-in member are accepted only when the MemberIds
                    // match. The dialog then closes with the card that was passed in.
                    if (coupon.MemberId != CardInfo?.MemberId)
                    {
                        await AlertDialog.ShowErrorMessage("查询到的票券不属于已登录会员，请退出会员登录再重试");
                        return;
                    }
                    else
                    {
                        await Close(new ScanCouponPayDialogResult() { Card = CardInfo, Coupon = coupon });
                    }
                }
                else
                {
                    CardVModel selectedCard;
                    // Loads the coupon owner's cards, because no member card was supplied.
                    var cards = await InvokeInLoadingWithLoadingTimer(async () => await new MemberApi().GetMemberCardByMemberId(coupon.MemberId), "加载中，请稍候...", null, null, 200);
                    if (cards != null && cards.Count > 1)
                    {

                        var dialogOption = new DialogCompOption()
                        {
                            Title = "选择会员卡",
                            Size = BootstrapBlazor.Components.Size.Large,
                            ComponentParamters = new Dictionary<string, object> { ["Cards"] = cards }
                        };
                        // 选择券所属会员的会员卡
                        var card = await AlertDialog.ShowDialog<SelectMemberCardDialog, CardVModel>(dialogOption);
                        // A null result means the card picker returned no card, so the coupon
                        // dialog stays open.
                        if (card == null) return;
                        selectedCard = card;

                    }
                    else
                    {
                        // With exactly one card, it is used directly. With none or a null list,
                        // selectedCard is null, so nothing closes and no message is shown.
                        selectedCard = cards?.FirstOrDefault();
                    }
                    if (selectedCard != null)
                    {
                        await InvokeInLoadingWithLoadingTimer(async () =>
                      {
                          // Fetches the chosen card again by CardId, so the result carries that
                          // record and not the list entry.
                          var realCard = await new MemberApi().GetMemberCardById(selectedCard.CardId);
                          await Close(new ScanCouponPayDialogResult() { Card = realCard, Coupon = coupon });
                      }, "加载中，请稍候...", null, null, 200);
                    }
                }
            }, null, () =>
            {
                // Clears the flag and frees the locker on every way out of the body above, so
                // later submissions can run.
                isSubmited = false;
                locker.Release();
                return Task.CompletedTask;
            });
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "m-modal m-keyboard-modal coupon-modal");
            builder.AddAttribute(2, "data-flag", "ScanCouponPayDialog");
            builder.AddAttribute(3, "b-9eq890xe3n");

            builder.OpenElement(4, "div");
            builder.AddAttribute(5, "class", "m-modal__header");
            builder.AddAttribute(6, "b-9eq890xe3n");
            builder.AddMarkupContent(7, "<div class=\"m-modal__title\" b-9eq890xe3n>优惠券查询</div>\r\n        ");
            builder.OpenElement(8, "div");
            builder.AddAttribute(9, "class", "m-modal__close-btn");
            // The header close button and Cancel both call Close with no arguments, so no coupon
            // or card is returned.
            builder.AddAttribute(10, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, new Func<Task>(Close)));
            builder.AddAttribute(11, "b-9eq890xe3n");
            builder.AddMarkupContent(12, "<i class=\"iconfont icon-modal-close\" b-9eq890xe3n></i>");
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(13, "\r\n    ");

            builder.OpenElement(14, "div");
            builder.AddAttribute(15, "class", "m-modal__body coupon-modal__body");
            builder.AddAttribute(16, "b-9eq890xe3n");
            builder.OpenElement(17, "div");
            builder.AddAttribute(18, "class", "m-keypad-input m-keyboard-modal__keypad-input");
            builder.AddAttribute(19, "b-9eq890xe3n");
            builder.OpenElement(20, "div");
            builder.AddAttribute(21, "class", "m-keypad-input__content");
            builder.AddAttribute(22, "b-9eq890xe3n");
            builder.OpenComponent<DallalinInput>(23);
            builder.AddComponentParameter(24, "Class", "m-keypad-input__dallalin-input");
            builder.AddComponentParameter(25, "PlaceHolder", "请扫券码或输入券号");
            builder.AddComponentParameter(26, "MaxLength", 50);
            builder.AddComponentParameter(27, "KeyBoardType", KeyBoardType.Null);
            builder.AddComponentParameter(28, "OnEnterAsync", EventCallback.Factory.Create(this, new Func<Task>(OnEnter)));
            builder.AddComponentParameter(29, "ShowClear", true);
            // Value and ValueChanged bind the input to couponNo both ways, so OnEnter submits the
            // current text.
            builder.AddComponentParameter(30, "Value", couponNo);
            builder.AddComponentParameter(31, "ValueChanged", EventCallback.Factory.Create<string>(this, new Action<string>(value => couponNo = value)));
            builder.AddComponentReferenceCapture(32, value => inputComp = (DallalinInput)value);
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(33, "  \r\n        ");
            builder.OpenComponent<NumberKeyboardCompForSystem>(34);
            builder.AddComponentParameter(35, "Class", "m-keyboard-modal__keyboard");
            // Runs before each keypad key is sent, so focus is back on the input first.
            builder.AddComponentParameter(36, "BeforSendKey", new Func<Task>(OnBeforSendKey));
            builder.CloseComponent();
            builder.CloseElement();
            builder.AddMarkupContent(37, "\r\n    ");

            builder.OpenElement(38, "div");
            builder.AddAttribute(39, "class", "m-modal__footer");
            builder.AddAttribute(40, "b-9eq890xe3n");
            builder.OpenElement(41, "div");
            builder.AddAttribute(42, "class", "m-modal__btns m-modal__btns--avg");
            builder.AddAttribute(43, "b-9eq890xe3n");
            builder.OpenElement(44, "button");
            builder.AddAttribute(45, "class", "m-modal__btn m-modal__btn--default");
            builder.AddAttribute(46, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, new Func<Task>(Close)));
            builder.AddAttribute(47, "b-9eq890xe3n");
            builder.AddMarkupContent(48, "取消");
            builder.CloseElement();
            builder.AddMarkupContent(49, "\r\n            ");
            builder.OpenElement(50, "button");
            builder.AddAttribute(51, "class", "m-modal__btn m-modal__btn--primary");
            // The confirm button shares OnEnter with the Enter key, so it follows the same scan
            // guard and submit lock.
            builder.AddAttribute(52, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, new Func<Task>(OnEnter)));
            builder.AddAttribute(53, "b-9eq890xe3n");
            builder.AddMarkupContent(54, "确定");
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            builder.CloseElement();
        }
    }
}
