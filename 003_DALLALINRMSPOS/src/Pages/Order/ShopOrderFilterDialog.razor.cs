/*
 * Shows a modal filter form for shop orders whose option chips edit the caller-supplied
 * FilterParam in place and hand it back on confirm. OnInitializedAsync runs Init first. Init fills
 * the option lists: fixed ones, one per OrderSourceType value and one per cached payment type. It
 * also copies FilterParam's dates into DateRange, so FilterParam must be set before
 * initialization. BuildRenderTree draws one row per filter and marks an option selected when its
 * parsed Value is in the matching FilterParam list, and each click handler toggles that list.
 * Confirm closes the dialog with FilterParam, while reset swaps in a fresh view model and
 * re-renders.
 */
using BootstrapBlazor.Components;

using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.Business;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Models.ViewModels.Order;


namespace DALLALIN.RMS.POS.Pages.Order
{
    public class ShopOrderFilterDialog : POS.Components.Cores.BaseDialog<ShopOrderFilterViewModel>
    {
        private List<SelectedItem> DateTypeItemList = [];
        private SelectedItem ChooseDateType = new();
        private DateTimeRangeValue DateRange = new DateTimeRangeValue();
        /// <summary>
        /// Read from the shared DataCache once, when the component is constructed, so a later
        /// change to the cached business date is not seen by a dialog that is already open.
        /// </summary>
        private DateTime MaxDate = DataCache.Instance.CurrentBusinessDate;

        /// <summary>
        /// Option Value strings are parsed back to numbers with ToInt(0) or ToLong(0L) when
        /// rendering and on click, so each must hold the number the matching FilterParam list
        /// stores.
        /// </summary>
        private List<SelectedItem> OrderTypeItemList = [];

        private List<SelectedItem> OrderSourceItemList = [];

        private List<SelectedItem> PaymentItemList = [];

        private List<SelectedItem> BookingTypeItemList = [];

        private List<SelectedItem> ScanOrderMakingTypeItemList = [];
        private List<SelectedItem> InvoiceTypeItemList = [];

        private List<SelectedItem> DepositTypeItemList = [];

        // 傳入的过滤參數
        [Parameter]
        public ShopOrderFilterViewModel FilterParam { get; set; }

        protected override async Task OnInitializedAsync()
        {
            // Init runs before the base initialization and dereferences FilterParam for the date
            // range, so the caller must supply a non-null FilterParam.
            Init();
            await base.OnInitializedAsync();
        }
        /// <summary>
        /// 初始化数据
        /// </summary>
        private void Init()
        {
            DateTypeItemList =
            [
                new()
                {
                    Text = "下单时间", Value = "1"
                },
                new()
                {
                    Text = "结账时间", Value = "2"
                },
                new()
                {
                    Text = "营业日期", Value = "3"
                }
            ];
            // The business date entry (Value "3") is the preselected date type; FirstOrDefault
            // would yield null if that entry were removed from the list above.
            ChooseDateType = DateTypeItemList.FirstOrDefault(t =>t.Value=="3");
            // Values 1, 3 and 4 are the order type codes stored in FilterParam.OrderTypeList; this
            // list has no code 2.
            OrderTypeItemList =
            [
                new()
                {
                    Text = "正餐", Value = 1.ToStr()
                },
                new()
                {
                    Text = "快餐", Value = 3.ToStr()
                },
                new()
                {
                    Text = "外卖", Value = 4.ToStr()
                }
            ];

            // One option per OrderSourceType value, labelled with the value's description and
            // carrying its integer value as the string Value.
            OrderSourceItemList = [.. Enum.GetValues<OrderSourceType>().Select(t =>new SelectedItem()
            {
                Text = t.GetDescription(),
                Value = ((int)t).ToStr()
            })];

            // Appends to the existing list rather than replacing it; Init runs once per component
            // instance from OnInitializedAsync, so each dialog fills the list once.
            foreach (var item in DataCache.Instance.PaymentTypes)
            {
                PaymentItemList.Add(new SelectedItem()
                {
                    Text = item.PaymentPatternName,
                    Value = item.PaymentPatternId.ToString()
                });
            }

            BookingTypeItemList =
            [
                new()
                {
                    Text = "预约单", Value = "1"
                },
                new()
                {
                    Text = "非预约单", Value = "2"
                }
            ];

            // Invoice values are 0 for not invoiced, 2 for electronic and 1 for paper;
            // OnClickInvoiceType keeps 0 exclusive with the positive values.
            InvoiceTypeItemList =
            [
                new()
                {
                    Text = "未开票", Value = "0"
                },
                new()
                {
                    Text = "已开电子发票", Value = "2"
                },
                new()
                {
                    Text = "已开纸质发票", Value = "1"
                }
            ];

            // The two deposit values are single-choice; 0 in FilterParam.IsDepositType means
            // neither option is selected.
            DepositTypeItemList =
            [
                new()
                {
                    Text = "订单有押金", Value = "1"
                },
                new()
                {
                    Text = "订单无押金", Value = "2"
                }
            ];

            // Seeds the range from the incoming filter, so a filter that was edited before reopens
            // with its previous dates.
            DateRange = new()
            {
                Start = FilterParam.BeginDate,
                End = FilterParam.EndDate
            };
        }

        /// <summary>
        /// 选择时间
        /// </summary>
        /// <param name="type"></param>
        private void SelectDateTime(int type)
        {
            // type picks a preset: 0 is today, 1 yesterday, 2 the last seven days and 3 the last
            // fifteen days; any other value changes nothing. Each preset writes the same
            // midnight-based dates to DateRange and FilterParam, taken from the local clock rather
            // than the business date.
            if (type == 0)
            {
                DateRange = new()
                {
                    Start = DateTime.Now.Date,
                    End = DateTime.Now.Date
                };
                FilterParam.BeginDate = DateRange.Start;
                FilterParam.EndDate = DateRange.End;
            }
            else if (type == 1)
            {
                DateRange = new()
                {
                    Start = DateTime.Now.Date.AddDays(-1),
                    End = DateTime.Now.Date.AddDays(-1)
                };

                FilterParam.BeginDate = DateRange.Start;
                FilterParam.EndDate = DateRange.End;
            }
            else if (type == 2)
            {
                // Example: Start is today's date minus seven days and End is today's date, so
                // Start lies seven days before End, both at midnight.
                DateRange = new()
                {
                    Start = DateTime.Now.Date.AddDays(-7),
                    End = DateTime.Now.Date
                };

                FilterParam.BeginDate = DateRange.Start;
                FilterParam.EndDate = DateRange.End;
            }
            else if (type == 3)
            {
                DateRange = new()
                {
                    Start = DateTime.Now.Date.AddDays(-15),
                    End = DateTime.Now.Date
                };

                FilterParam.BeginDate = DateRange.Start;
                FilterParam.EndDate = DateRange.End;
            }
        }
        /// <summary>
        /// 订单类型
        /// </summary>
        /// <param name="orderType"></param>
        private void OnClickOrderType(int orderType)
        {
            // Each click toggles membership: a selected code is removed and an unselected one is
            // added, so this handler never adds the same code twice.
            if (FilterParam.OrderTypeList.Contains(orderType))
            {
                FilterParam.OrderTypeList.Remove(orderType);
            }
            else
            {
                FilterParam.OrderTypeList.Add(orderType);
            }
        }

        /// <summary>
        /// 订单来源
        /// </summary>
        /// <param name="orderSource"></param>
        private void OnClickOrderSource(int orderSource)
        {
            // Same toggle as OnClickOrderType, applied to the order source codes.
            if (FilterParam.OrderSourceList.Contains(orderSource))
            {
                FilterParam.OrderSourceList.Remove(orderSource);
            }
            else
            {
                FilterParam.OrderSourceList.Add(orderSource);
            }
        }

        /// <summary>
        /// 支付方式
        /// </summary>
        /// <param name="paymentId"></param>
        private void OnClickPayment(long paymentId)
        {
            // Payment ids are longs, parsed with ToLong on render and on click, and are toggled
            // the same way.
            if (FilterParam.PaymentList.Contains(paymentId))
            {
                FilterParam.PaymentList.Remove(paymentId);
            }
            else
            {
                FilterParam.PaymentList.Add(paymentId);
            }
        }

        /// <summary>
        /// 发票类型
        /// </summary>
        /// <param name="invoiceType"></param>
        private void OnClickInvoiceType(int invoiceType)
        {
            // Clicking an invoice type that is already selected only deselects it and returns, so
            // the exclusivity rule below runs only when an option is being selected.
            if (FilterParam.InvoiceTypeList.Contains(invoiceType))
            {
                FilterParam.InvoiceTypeList.Remove(invoiceType);
                return;
            }
            else
            {
                FilterParam.InvoiceTypeList.Add(invoiceType);
            }

            // Keeps 0 (not invoiced) exclusive with the invoiced types. Example: with list [0],
            // clicking 1 adds it to give [0,1], then 0 is removed, leaving [1].
            if (invoiceType>0)
            {
                FilterParam.InvoiceTypeList.Remove(0);
            }
            else
            {
                // Example: with list [2], clicking 0 adds it to give [2,0], then every positive
                // code is removed, leaving [0].
                if (FilterParam.InvoiceTypeList.Contains(0))
                {
                    FilterParam.InvoiceTypeList.RemoveAll(t=>t>0);
                }
            }
        }
        /// <summary>
        /// 点击押金类型
        /// </summary>
        private void OnClickDepositType(int depositType)
        {
            // Clicking the selected deposit option resets it to 0, which means no deposit filter;
            // clicking the other option switches to it. For example, clicking 1 then 2 gives 2,
            // and clicking 2 again gives 0.
            if (depositType==FilterParam.IsDepositType)
            {
                FilterParam.IsDepositType = 0;
            }
            else
            {
                FilterParam.IsDepositType = depositType;
            }
        }


        /// <summary>
        /// 提交
        /// </summary>
        /// <returns></returns>
        private async Task OnConfirm()
        {
            // Closes through the base dialog, passing the current FilterParam as the result; after
            // OnReset this is the fresh instance, not the one first passed in.
            await Close(FilterParam);
        }
        private async Task OnReset()
        {
            // Only FilterParam is replaced, so DateRange keeps its old dates. The new view model's
            // lists must be non-null, because rendering calls Contains on them.
            FilterParam = new();
            // StateHasChanged re-renders so every option loses its selected class; awaiting
            // Task.CompletedTask lets the method serve as a Task-returning click callback.
            StateHasChanged();
            await Task.CompletedTask;
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Sequence numbers are fixed per source position, as Blazor's diffing expects, and
            // inside each foreach the same numbers repeat for every option. The b-0x6r9ec5ig
            // attribute on each element is the scoped-CSS marker matching this component's
            // stylesheet.
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "m-modal filter-modal");
            builder.AddAttribute(2, "data-flag", "ShopOrderFilterDialog");
            builder.AddAttribute(3, "b-0x6r9ec5ig");

            // 标题
            builder.OpenElement(4, "div");
            builder.AddAttribute(5, "class", "m-modal__header");
            builder.AddAttribute(6, "b-0x6r9ec5ig");
            builder.AddMarkupContent(7, "<div class=\"m-modal__title\" b-0x6r9ec5ig>订单筛选</div>\r\n        ");
            builder.OpenElement(8, "div");
            builder.AddAttribute(9, "class", "m-modal__close-btn");
            // The header close button calls Close with no argument, so the dialog closes without
            // passing FilterParam back.
            builder.AddAttribute(10, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Close()));
            builder.AddAttribute(11, "b-0x6r9ec5ig");
            builder.AddMarkupContent(12, "<i class=\"iconfont icon-modal-close\" b-0x6r9ec5ig></i>");
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(13, "\r\n    ");

            builder.OpenElement(14, "div");
            builder.AddAttribute(15, "class", "m-modal__body filter-modal__body");
            builder.AddAttribute(16, "b-0x6r9ec5ig");
            builder.OpenElement(17, "div");
            builder.AddAttribute(18, "class", "filter-form");
            builder.AddAttribute(19, "b-0x6r9ec5ig");

            // 订单类别
            builder.OpenElement(20, "div");
            builder.AddAttribute(21, "class", "filter-form__item");
            builder.AddAttribute(22, "b-0x6r9ec5ig");
            builder.AddMarkupContent(23, "<div class=\"filter-form__label\" b-0x6r9ec5ig>订单类别</div>\r\n                ");
            builder.OpenElement(24, "div");
            builder.AddAttribute(25, "class", "filter-form__control");
            builder.AddAttribute(26, "b-0x6r9ec5ig");
            builder.OpenElement(27, "div");
            builder.AddAttribute(28, "class", "filter-form__options");
            builder.AddAttribute(29, "b-0x6r9ec5ig");
            // Options are divs whose selected class comes from FilterParam membership. An
            // EventCallback created with this re-renders the component after the handler runs, so
            // toggles show at once.
            foreach (var item in OrderTypeItemList)
            {
                builder.OpenElement(30, "div");
                builder.AddAttribute(31, "class", "filter-form__option " + (FilterParam.OrderTypeList.Contains(item.Value.ToInt(0)) ? "selected" : ""));
                // Each lambda captures its own foreach item, so every option passes its own parsed
                // Value rather than the last item's.
                builder.AddAttribute(32, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnClickOrderType(item.Value.ToInt(0))));
                builder.AddAttribute(33, "b-0x6r9ec5ig");
                builder.AddContent(34, item.Text);
                builder.CloseElement();
            }
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(35, "\r\n            ");

            // 订单来源
            builder.OpenElement(36, "div");
            builder.AddAttribute(37, "class", "filter-form__item");
            builder.AddAttribute(38, "b-0x6r9ec5ig");
            builder.AddMarkupContent(39, "<div class=\"filter-form__label\" b-0x6r9ec5ig>订单来源</div>\r\n                ");
            builder.OpenElement(40, "div");
            builder.AddAttribute(41, "class", "filter-form__control");
            builder.AddAttribute(42, "b-0x6r9ec5ig");
            builder.OpenElement(43, "div");
            builder.AddAttribute(44, "class", "filter-form__options");
            builder.AddAttribute(45, "b-0x6r9ec5ig");
            foreach (var item in OrderSourceItemList)
            {
                builder.OpenElement(46, "div");
                builder.AddAttribute(47, "class", "filter-form__option " + (FilterParam.OrderSourceList.Contains(item.Value.ToInt(0)) ? "selected" : ""));
                builder.AddAttribute(48, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnClickOrderSource(item.Value.ToInt(0))));
                builder.AddAttribute(49, "b-0x6r9ec5ig");
                builder.AddContent(50, item.Text);
                builder.CloseElement();
            }
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(51, "\r\n            ");

            // 支付方式
            builder.OpenElement(52, "div");
            builder.AddAttribute(53, "class", "filter-form__item");
            builder.AddAttribute(54, "b-0x6r9ec5ig");
            builder.AddMarkupContent(55, "<div class=\"filter-form__label\" b-0x6r9ec5ig>支付方式</div>\r\n                ");
            builder.OpenElement(56, "div");
            builder.AddAttribute(57, "class", "filter-form__control");
            builder.AddAttribute(58, "b-0x6r9ec5ig");
            builder.OpenElement(59, "div");
            builder.AddAttribute(60, "class", "filter-form__options");
            builder.AddAttribute(61, "b-0x6r9ec5ig");
            foreach (var item in PaymentItemList)
            {
                builder.OpenElement(62, "div");
                // Payment options are matched as longs, since Init stored PaymentPatternId through
                // ToString.
                builder.AddAttribute(63, "class", "filter-form__option " + (FilterParam.PaymentList.Contains(item.Value.ToLong(0L)) ? "selected" : ""));
                builder.AddAttribute(64, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnClickPayment(item.Value.ToLong(0L))));
                builder.AddAttribute(65, "b-0x6r9ec5ig");
                builder.AddContent(66, item.Text);
                builder.CloseElement();
            }
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(67, "\r\n            ");

            // 发票
            builder.OpenElement(68, "div");
            builder.AddAttribute(69, "class", "filter-form__item");
            builder.AddAttribute(70, "b-0x6r9ec5ig");
            builder.AddMarkupContent(71, "<div class=\"filter-form__label\" b-0x6r9ec5ig>发票</div>\r\n                ");
            builder.OpenElement(72, "div");
            builder.AddAttribute(73, "class", "filter-form__control");
            builder.AddAttribute(74, "b-0x6r9ec5ig");
            builder.OpenElement(75, "div");
            builder.AddAttribute(76, "class", "filter-form__options");
            builder.AddAttribute(77, "b-0x6r9ec5ig");
            foreach (var item in InvoiceTypeItemList)
            {
                builder.OpenElement(78, "div");
                builder.AddAttribute(79, "class", "filter-form__option " + (FilterParam.InvoiceTypeList.Contains(item.Value.ToInt(0)) ? "selected" : ""));
                // Invoice clicks go through OnClickInvoiceType, so one click can also clear other
                // selected options.
                builder.AddAttribute(80, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnClickInvoiceType(item.Value.ToInt(0))));
                builder.AddAttribute(81, "b-0x6r9ec5ig");
                builder.AddContent(82, item.Text);
                builder.CloseElement();
            }
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(83, "\r\n            ");

            // 押金
            builder.OpenElement(84, "div");
            builder.AddAttribute(85, "class", "filter-form__item");
            builder.AddAttribute(86, "b-0x6r9ec5ig");
            builder.AddMarkupContent(87, "<div class=\"filter-form__label\" b-0x6r9ec5ig>押金</div>\r\n                ");
            builder.OpenElement(88, "div");
            builder.AddAttribute(89, "class", "filter-form__control");
            builder.AddAttribute(90, "b-0x6r9ec5ig");
            builder.OpenElement(91, "div");
            builder.AddAttribute(92, "class", "filter-form__options");
            builder.AddAttribute(93, "b-0x6r9ec5ig");
            foreach (var item in DepositTypeItemList)
            {
                builder.OpenElement(94, "div");
                // Deposit is single-choice: an option is selected only when its value equals
                // IsDepositType.
                builder.AddAttribute(95, "class", "filter-form__option " + (FilterParam.IsDepositType == item.Value.ToInt(0) ? "selected" : ""));
                builder.AddAttribute(96, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnClickDepositType(item.Value.ToInt(0))));
                builder.AddAttribute(97, "b-0x6r9ec5ig");
                builder.AddContent(98, item.Text);
                builder.CloseElement();
            }
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            // These two closes end the filter-form and the modal body that were opened at the top
            // of the body section.
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(99, "\r\n    ");

            // 按钮
            builder.OpenElement(100, "div");
            builder.AddAttribute(101, "class", "m-modal__footer");
            builder.AddAttribute(102, "b-0x6r9ec5ig");
            builder.OpenElement(103, "div");
            builder.AddAttribute(104, "class", "m-modal__btns m-modal__btns--avg");
            builder.AddAttribute(105, "b-0x6r9ec5ig");
            builder.OpenElement(106, "button");
            builder.AddAttribute(107, "class", "m-modal__btn m-modal__btn--default");
            // Reset leaves the dialog open; only confirm or the header button closes it.
            builder.AddAttribute(108, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnReset));
            builder.AddAttribute(109, "b-0x6r9ec5ig");
            builder.AddMarkupContent(110, "重置");
            builder.CloseElement();
            builder.AddMarkupContent(111, "\r\n            ");
            builder.OpenElement(112, "button");
            builder.AddAttribute(113, "class", "m-modal__btn m-modal__btn--primary");
            builder.AddAttribute(114, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnConfirm));
            builder.AddAttribute(115, "b-0x6r9ec5ig");
            builder.AddMarkupContent(116, "确定");
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }
    }
}
