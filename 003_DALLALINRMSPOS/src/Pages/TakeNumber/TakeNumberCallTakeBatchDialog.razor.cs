/*
 * A Blazor dialog that lists pending take-number orders as selectable cards and, depending on Type
 * (1 call, 2 take), runs the same per-order service call over a batch of them. The batch comes
 * from one of three places: the cards the user has toggled, a count returned by a nested
 * quick-batch dialog, or every order after a confirmation. OnBatchOperator turns that choice into
 * an order list and awaits OnCall or OnTake for each one in turn, then closes with Yes. The Orders
 * list is shared with the caller, and its IsSelected flags are both the card state and the default
 * batch. The online config is read in OnInitializedAsync before any call uses it.
 */
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using DALLALIN.RMS.Business.Services;
using DALLALIN.RMS.Business.Services.TakeNumber;
using DALLALIN.RMS.BusinessLogicCommon;
using DALLALIN.RMS.BusinessLogicCommon.BizJosnConfig;
using DALLALIN.RMS.BusinessLogicCommon.Enums.TakeNumber;
using DALLALIN.RMS.Models.ParamModel.TakeNumber;
using DALLALIN.RMS.Models.ViewModels.TakeNumber;
using static DALLALIN.RMS.POS.Cores.LocalData;

namespace DALLALIN.RMS.POS.Pages.TakeNumber
{
    public class TakeNumberCallTakeBatchDialog : DALLALIN.RMS.POS.Components.Cores.BaseDialog<DialogResult>
    {
        /// <summary>
        /// Shop config cached at initialization, supplying the voice format and the broadcast count
        /// used by OnCall and PlayVoice; it stays null until OnInitializedAsync runs.
        /// </summary>
        ShopSystemConfigVModel onlineConfig = null;
        [Microsoft.AspNetCore.Components.Parameter]
        public int Type { get; set; } = 1; //1:叫号 2:取餐
        [Microsoft.AspNetCore.Components.Parameter]
        public List<DALLALIN.RMS.Models.ViewModels.TakeNumber.TakeNumberViewModel> Orders { get; set; } = new List<DALLALIN.RMS.Models.ViewModels.TakeNumber.TakeNumberViewModel>();



        protected override async Task OnInitializedAsync()
        {
            // Read once per dialog instance, so config changes made while the dialog is open are
            // not picked up.
            onlineConfig = DALLALIN.RMS.Business.DataCache.Instance.OnlineConfig;
            await base.OnInitializedAsync();
        }

        /// <summary>
        /// 快速批量叫号/取餐
        /// </summary>
        /// <param name="type">1：叫号 2：取餐</param>
        private async Task ShowQuickBatchCallTake(int type)
        {
            // The nested dialog gets this parameter, but OnBatchOperator still acts on the Type
            // property; the header buttons pass 1 or 2 to match Type.
            var title = type == 1 ? "快速批量叫号" : "快速批量取餐";
            var option = new DALLALIN.RMS.POS.Components.DialogCompOption()
            {
                Title = title,
                Size = BootstrapBlazor.Components.Size.Large,
                ComponentParamters = new Dictionary<string, object>() { { "Type", type }, { "MaxBatchCount", Orders.Count } }
            };

            // The quick dialog returns an int count of orders to process.
            var result = await AlertDialog.ShowDialog<TakeNumberCallTakeQuickBatchDialog, int>(option);

            // Zero or a negative result means nothing is done and this dialog stays open. A
            // positive count is passed on, so the batch is chosen by count and ignores the card
            // selection.
            if (result > 0)
            {
                await OnBatchOperator(result);
            }
        }

        private async Task OnTakeAll()
        {
            // After confirmation, passing Orders.Count makes the count branch take every order. If
            // there are no orders the count is 0, which falls into the selected branch, and that
            // finds nothing.
            if (await AlertDialog.ShowConfirm($"当前共{Orders.Count}个订单，确认全部取餐?") == DialogResult.Yes)
            {
                await OnBatchOperator(Orders.Count);
            }
        }

        private async Task OnBatchOperator(int batchCount = 0)
        {
            // batchCount 0 means the toggled cards in list order. Any other value takes the lowest
            // Ids first: for Ids 7, 3, 9, 5 and a count of 2, orders 3 and 5 are processed. When
            // nothing is selected the loop is skipped and the dialog still closes with Yes.
            var batchOrder = batchCount == 0 ? Orders.Where(x => x.IsSelected).ToList() : Orders.OrderBy(x => x.Id).Take(batchCount).ToList();

            // Each order is awaited before the next starts, so server calls, notifications and
            // voice playback happen one order at a time in batch order.
            foreach (var item in batchOrder)
            {
                if (Type == 1)
                {
                    await OnCall(item);
                }
                else if (Type == 2)
                {
                    await OnTake(item);
                }
            }
            // Closes with Yes even if some orders failed, because each failure is caught and
            // reported inside OnCall or OnTake. Unlike Close(), this path leaves IsSelected as it
            // is.
            await Close(DialogResult.Yes);
        }

        //叫号
        private async Task OnCall(TakeNumberViewModel item)
        {
            // The whole call for one order runs inside the base loading wrapper, and the catch
            // keeps one failing order from stopping the rest of the batch.
            await InvokeInLoadingWithLoadingTimer(async () =>
            {
                try
                {
                    //拼接叫号播报
                    var content = string.Format(onlineConfig.VoiceCallContentFormat, item.SnackTakeNumber);

                    // The count the server returns replaces CallNumberTimes on the shared view
                    // model, so the caller's list shows the new count.
                    item.CallNumberTimes = await new TakeNumberService().CallNumber(new CallNumberParamModel()
                    {
                        Id = item.Id,
                        SnackTakeNumber = item.SnackTakeNumber,
                        CallNumberType = CallNumberType.Self,
                        Content = onlineConfig.VoiceCallContentFormat

                    });

                    // The notification and voice run only after CallNumber returns without
                    // throwing; a failed call skips both and shows the error dialog.
                    LocalMessage.SendTakeNumberNotify(item.SnackTakeNumber);
                    PlayVoice(content);

                }
                catch (Exception ex)
                {
                    // One error dialog is shown for each failing order, so a batch with several
                    // failures shows several messages in sequence.
                    await AlertDialog.ShowErrorMessage("叫号播报失败");
                }

                return;
            });
        }

        /// <summary>
        /// 叫号播报
        /// </summary>
        private void PlayVoice(string content)
        {
            // A configured count of 0 is treated as 1, so each call is still announced at least
            // once; a count of 3 is passed through unchanged.
            var batchCount = onlineConfig.CallNumberBroadcastCount == 0 ? 1 : onlineConfig.CallNumberBroadcastCount;
            DALLALIN.RMS.Business.Services.PlayVoiceService.Play(content, batchCount);
        }

        private async Task OnTake(TakeNumberViewModel item)
        {
            await InvokeInLoadingWithLoadingTimer(async () =>
            {
                try
                {
                    // Marks the order as taken on the server; no result is read back into the view
                    // model, unlike OnCall.
                    await new TakeNumberService().TakeMeel(new TakeMeelParamModel()
                    {
                        Id = item.Id,
                        TakeMeelType = TakeMeelType.Take
                    });

                    //推送取号通知
                    LocalMessage.SendTakeNumberNotify();

                }
                catch (Exception ex)
                {
                    // Reported per order so the remaining orders in the batch are still processed.
                    await AlertDialog.ShowErrorMessage("取餐失败");
                }

                return;
            });
        }
        public override async Task Close()
        {
            // Clears every selection before closing, so reopening the dialog with the same list
            // starts with no cards selected.
            Orders.ForEach(x => x.IsSelected = false);
            await Close(DialogResult.No);
        }

        /// <summary>
        /// The markup is built by hand. Sequence numbers here are fixed constants per position so
        /// Blazor's diff can match elements between renders.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Any Type other than 1 gets the take wording, while the title and buttons below check
            // for 1 and 2 separately.
            var actionText = Type == 1 ? "叫号" : "取餐";

            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "m-modal call-take-batch-modal");
            builder.AddAttribute(2, "data-flag", "TakeNumberCallTakeBatchDialog");

            //标题栏
            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "m-modal__header");
            builder.OpenElement(5, "div");
            builder.AddAttribute(6, "class", "m-modal__title");
            if (Type == 1)
            {
                builder.AddMarkupContent(7, "<span>批量叫号</span>");
            }
            if (Type == 2)
            {
                builder.AddMarkupContent(8, "<span>批量取餐</span>");
            }
            builder.CloseElement();
            builder.OpenElement(9, "div");
            builder.AddAttribute(10, "class", "m-modal__close-btn");
            // Calls the overridden Close(), so the header close button also clears selections and
            // returns No.
            builder.AddAttribute(11, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Close()));
            builder.AddMarkupContent(12, "<i class=\"iconfont icon-modal-close\"></i>");
            builder.CloseElement();
            builder.CloseElement();

            //内容区
            builder.OpenElement(13, "div");
            builder.AddAttribute(14, "class", "m-modal__body call-take-batch-modal__body");
            builder.OpenElement(15, "div");
            builder.AddAttribute(16, "class", "content-layout");

            builder.OpenElement(17, "div");
            builder.AddAttribute(18, "class", "content-layout__header");
            builder.OpenElement(19, "div");
            builder.AddAttribute(20, "class", "header-row");

            builder.OpenElement(21, "div");
            builder.AddAttribute(22, "class", "header-row__left");
            builder.OpenElement(23, "div");
            builder.AddAttribute(24, "class", "header-row__top-row");
            builder.OpenElement(25, "div");
            builder.AddAttribute(26, "class", "header-row__top-text");
            builder.AddContent(27, "请选择待");
            builder.AddContent(28, actionText);
            builder.AddContent(29, "订单");
            builder.CloseElement();
            builder.OpenElement(30, "div");
            builder.AddAttribute(31, "class", "header-row__top-text");
            builder.OpenElement(32, "span");
            builder.AddContent(33, "共");
            builder.AddContent(34, Orders.Count);
            builder.AddContent(35, "个，已选 ");
            builder.OpenElement(36, "span");
            builder.AddAttribute(37, "class", "isnumber");
            // Counted again on every render. Card clicks use an EventCallback bound to this
            // component, which re-renders it, so the number follows each toggle.
            builder.AddContent(38, Orders.Count(x => x.IsSelected));
            builder.CloseElement();
            builder.AddContent(39, " 个");
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(40, "div");
            builder.AddAttribute(41, "class", "header-row__right");
            builder.OpenElement(42, "div");
            builder.AddAttribute(43, "class", "header-row__btns");
            if (Type == 1)
            {
                builder.OpenElement(44, "button");
                builder.AddAttribute(45, "class", "m-btn m-btn--md m-btn--default");
                // Only the call mode offers the quick batch; there is no "all" option for calling.
                builder.AddAttribute(46, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => ShowQuickBatchCallTake(1)));
                builder.AddContent(47, "快速批量叫号");
                builder.CloseElement();
            }
            if (Type == 2)
            {
                builder.OpenElement(48, "button");
                builder.AddAttribute(49, "class", "m-btn m-btn--md m-btn--default");
                // Take mode offers both taking every order after a confirmation and the quick
                // count dialog.
                builder.AddAttribute(50, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnTakeAll()));
                builder.AddContent(51, "全部取餐");
                builder.CloseElement();
                builder.OpenElement(52, "button");
                builder.AddAttribute(53, "class", "m-btn m-btn--md m-btn--default");
                builder.AddAttribute(54, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => ShowQuickBatchCallTake(2)));
                builder.AddContent(55, "快速批量取餐");
                builder.CloseElement();
            }
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            //订单卡片
            builder.OpenElement(56, "div");
            builder.AddAttribute(57, "class", "content-layout__body");
            builder.OpenElement(58, "div");
            builder.AddAttribute(59, "class", "card-list");
            foreach (var item in Orders)
            {
                // A region per order gives BuildOrderCard its own sequence-number space, so its
                // numbers restarting at 0 do not collide with the outer tree or between cards.
                builder.OpenRegion(60);
                BuildOrderCard(builder, item);
                builder.CloseRegion();
            }
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            //底部按钮
            builder.OpenElement(61, "div");
            builder.AddAttribute(62, "class", "m-modal__footer");
            builder.OpenElement(63, "div");
            builder.AddAttribute(64, "class", "m-modal__btns m-modal__btns--avg");
            builder.OpenElement(65, "button");
            builder.AddAttribute(66, "class", "m-modal__btn m-modal__btn--default");
            // The footer cancel shares the clearing Close() with the header close button.
            builder.AddAttribute(67, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Close()));
            builder.AddContent(68, "取消");
            builder.CloseElement();
            builder.OpenElement(69, "button");
            builder.AddAttribute(70, "class", "m-modal__btn m-modal__btn--primary");
            // Passes 0 to run on the selected cards only.
            builder.AddAttribute(71, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnBatchOperator(0)));
            builder.AddContent(72, "确定批量");
            builder.AddContent(73, actionText);
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            builder.CloseElement();
        }

        private void BuildOrderCard(RenderTreeBuilder builder, TakeNumberViewModel item)
        {
            builder.OpenElement(0, "div");
            // The selected class is added after a space, so an unselected card ends with a
            // trailing space in its class attribute.
            builder.AddAttribute(1, "class", "call-card " + (item.IsSelected ? "selected" : ""));
            // Flips the flag on the shared view model; the next render moves the card between
            // styles and updates the selected count.
            builder.AddAttribute(2, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => { item.IsSelected = !item.IsSelected; }));

            //来源与类型
            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "call-card__top");
            builder.OpenElement(5, "div");
            builder.AddAttribute(6, "class", "call-card__tag");
            builder.OpenElement(7, "span");
            builder.AddAttribute(8, "class", "call-card__pay");
            // Only ScanCode and DineIn draw an icon and description; any other source leaves the
            // pay span empty.
            switch (item.Source)
            {
                case TakeNumberSource.ScanCode:
                    builder.AddMarkupContent(9, "<i class=\"iconfont icon-saoma\"></i>");
                    builder.OpenElement(10, "span");
                    builder.AddContent(11, item.SourceDesc);
                    builder.CloseElement();
                    break;
                case TakeNumberSource.DineIn:
                    builder.AddMarkupContent(12, "<i class=\"iconfont icon-tangshi\"></i>");
                    builder.OpenElement(13, "span");
                    builder.AddContent(14, item.SourceDesc);
                    builder.CloseElement();
                    break;
            }
            builder.CloseElement();
            builder.AddMarkupContent(15, "<span class=\"call-card__tag-line\"></span>");
            builder.OpenElement(16, "span");
            builder.AddAttribute(17, "class", "call-card__snack-type");
            builder.AddContent(18, item.OrderTypeDesc);
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(19, "div");
            builder.AddAttribute(20, "class", "call-card__middle");

            //取餐号与时间
            builder.OpenElement(21, "div");
            builder.AddAttribute(22, "class", "call-card__main-info");
            builder.OpenElement(23, "div");
            builder.AddAttribute(24, "class", "call-card__snack-take-number");
            builder.AddContent(25, item.SnackTakeNumber);
            builder.CloseElement();
            builder.OpenElement(26, "div");
            builder.AddAttribute(27, "class", "call-card__time");
            builder.OpenElement(28, "div");
            builder.AddAttribute(29, "class", "call-card__time-item");
            builder.AddMarkupContent(30, "<span class=\"call-card__time-label\">下单:</span>");
            builder.OpenElement(31, "span");
            builder.AddAttribute(32, "class", "call-card__time-value");
            // Month-day and 24-hour time with no year, for example 03-15 14:05:09.
            builder.AddContent(33, item.OrderCreateTime.ToString("MM-dd HH:mm:ss"));
            builder.CloseElement();
            builder.CloseElement();
            builder.OpenElement(34, "div");
            builder.AddAttribute(35, "class", "call-card__time-item");
            builder.AddMarkupContent(36, "<span class=\"call-card__time-label\">时长: </span>");
            builder.OpenElement(37, "span");
            builder.AddAttribute(38, "class", "call-card__time-value");
            // Worked out against DateTime.Now at render time, so the elapsed time only moves when
            // the component re-renders.
            builder.AddContent(39, DateTimeCoreUtil.GetTimeDifferenceFormatted(item.OrderCreateTime, DateTime.Now, 0));
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            //菜品
            builder.OpenElement(40, "div");
            builder.AddAttribute(41, "class", "call-card__desc-info");
            builder.OpenElement(42, "div");
            builder.AddAttribute(43, "class", "call-card__dish-all");
            // An index loop is used so the last dish can be told apart and left without a trailing
            // separator.
            for (int i = 0; i < item.MainDishItems.Count; i++)
            {
                var dish = item.MainDishItems[i];
                builder.OpenElement(44, "span");
                builder.AddContent(45, dish.ItemName);
                builder.CloseElement();
                builder.AddMarkupContent(46, "<span>X</span>");
                builder.OpenElement(47, "span");
                // The "0.##" format drops trailing zeros, so 2 renders as "2" and 1.50 as "1.5".
                builder.AddContent(48, dish.ItemNum.ToString("0.##"));
                // The separator sits in the quantity span, giving "A X 2、B X 1" with nothing after
                // the final dish.
                builder.AddContent(49, i != item.MainDishItems.Count - 1 ? "、" : "");
                builder.CloseElement();
            }
            builder.CloseElement();
            builder.OpenElement(50, "div");
            builder.AddAttribute(51, "class", "call-card__dish-total");
            builder.AddContent(52, "共");
            builder.OpenElement(53, "span");
            builder.AddAttribute(54, "class", "is-number");
            // DishQuantity comes from the view model and is not computed here from MainDishItems.
            builder.AddContent(55, item.DishQuantity);
            builder.CloseElement();
            builder.AddContent(56, "份");
            builder.CloseElement();
            builder.CloseElement();

            builder.CloseElement();
            builder.CloseElement();
        }
    }
}
