/*
 * A Blazor page that searches coupon package purchase orders, shows them one page at a time in a
 * table, and lets staff reprint, refund or open each order. The search bar binds its inputs
 * straight into QueryRequest. The date range is bound to its own property and is copied into
 * QueryRequest only when a search runs. OnPageClick sets the page number and calls OnSearch, which
 * fills RechargeList and PageCount. BuildRenderTree draws the table from those values. Row buttons
 * open dialogs or print, and a confirmed refund runs the search again.
 */
using System;
using System.Linq.Expressions;
using System.Threading.Tasks;
using DALLALIN.RMS.BusinessLogicCommon.Enums.Member;
using DALLALIN.RMS.Business.Apis;
using DALLALIN.RMS.Business.Services;
using DALLALIN.RMS.Common;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Models;
using DALLALIN.RMS.Models.ParamModel.Member;
using DALLALIN.RMS.Models.ResponseModel.Member;
using DALLALIN.RMS.Models.ResponseModel.System;
using DALLALIN.RMS.Models.ViewModels;
using DALLALIN.RMS.POS.Components;
using DALLALIN.RMS.POS.Components.Cores;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using BootstrapBlazor.Components;
using DALLALIN.RMS.BusinessLogicCommon.Enums;
using System.Collections.Generic;
using DALLALIN.RMS.Business.Services.Print;
using DALLALIN.RMS.Models.ResponseModel.Coupon;
using PrintService = DALLALIN.RMS.Business.Services.Print.PrintService;

namespace DALLALIN.RMS.POS.Pages.Member.CouponPackage
{
    public class MemberCouponPackageBuyListPage : BasePage
    {
        #region 属性

        //全部页数
        public int PageCount { get; set; } = 0;
        /// <summary>
        /// Bound to the date range picker. It stays null until the user picks a range, so the
        /// search then sends no begin or end time.
        /// </summary>
        public DateTimeRangeValue MaxMinDateTimeRangeValue { get; set; }

        /// <summary>
        /// The rows of the current page, as returned by the last search. When it is null or empty,
        /// the page shows the empty-state message instead of the table.
        /// </summary>
        public List<MemberCouponPackageBuyListResponse> RechargeList { get; set; }

        /// <summary>
        /// Holds every search filter plus PageNum and PageSize. The text and select inputs write
        /// into it directly as the user types or picks.
        /// </summary>
        public QueryCouponPackageBuyPageListParamModel QueryRequest { get; set; }

        //订单状态
        private List<SelectedItem> OrderStatusItems { get; set; }

        //订单来源
        private List<SelectedItem> SourceTypeItems { get; set; }

        //表头
        private const string TableHeadMarkup =
            "<thead><tr><th class=\"m-table__sticky-left\">序号</th>" +
            "<th>订单号</th>" +
            "<th>订单日期</th>" +
            "<th>订单状态</th>" +
            "<th>会员姓名</th>" +
            "<th>手机号码</th>" +
            "<th>卡面号</th>" +
            "<th>券包名称</th>" +
            "<th>订单金额</th>" +
            "<th>订单来源</th>" +
            "<th>操作人</th>" +
            "<th>操作时间</th>" +
            "<th class=\"m-table__sticky-right\">操作</th></tr></thead>";
        #endregion

        protected override async Task OnInitializedAsync()
        {
            // QueryRequest and the select lists are assigned before the first real await. Blazor
            // can render while this method is still waiting on the search, and BuildRenderTree
            // reads QueryRequest.Mobile and the other fields without null checks.
            if (QueryRequest == null)
            {
                // PageSize must stay above zero, because OnSearch divides by it to work out
                // PageCount.
                QueryRequest = new QueryCouponPackageBuyPageListParamModel
                {
                    PageSize = 20,
                };
            }

            // The option lists are built before the first search so the selects already have their
            // items when the results come back.
            await SelectedItemInit();
            await OnPageClick(1);
            await base.OnInitializedAsync();
        }
        #region 基础方法
        private async Task SelectedItemInit()
        {
            // Each Value is the enum's integer as a string, and "0" stands for no filter. The
            // status filter offers only the two refund states.
            OrderStatusItems = new List<SelectedItem>
            {
                new SelectedItem()
                {
                    Text = "全部",
                    Value = 0.ToString(),
                },
                new SelectedItem()
                {
                    Text = MemberOrderStatus.RefundSomeOrder.GetDescription(),
                    Value = ((int)MemberOrderStatus.RefundSomeOrder).ToString(),
                },
                new SelectedItem()
                {
                    Text = MemberOrderStatus.RefundOrder.GetDescription(),
                    Value = ((int)MemberOrderStatus.RefundOrder).ToString()
                }
            };


            // Source options map the POS and scan-to-order labels to TerminalType values, using
            // the same "0" meaning all.
            SourceTypeItems = new List<SelectedItem>
            {
                 new SelectedItem()
                {
                    Text = "全部",
                    Value = 0.ToString(),
                },
                new SelectedItem()
                {
                    Text = "POS",
                    Value = ((int)TerminalType.PosMember).ToString(),
                },
                new SelectedItem()
                {
                    Text = "扫码点餐",
                    Value = ((int)TerminalType.App).ToString(),
                },
            };
        }
        #endregion

        #region 事件方法

        //查询
        private async Task OnPageClick(int pageIndex)
        {
            // Page changes set PageNum before searching. The search button comes through here
            // with page 1, so a new search always starts from the first page.
            QueryRequest.PageNum = pageIndex;
            // OnSearch reads PageNum from QueryRequest, so it must be set before this call.
            await OnSearch();
        }
        private async Task OnSearch()
        {
            // The picked range is copied in at search time. A range changed without pressing
            // search does not affect paging requests that go through OnPageClick until it runs
            // again.
            QueryRequest.BeginTime = MaxMinDateTimeRangeValue?.Start;
            QueryRequest.EndTime = MaxMinDateTimeRangeValue?.End;
            await this.InvokeInLoading(async () =>
            {
                PageData<MemberCouponPackageBuyListResponse> queryResult = await new MemberApi().CouponPackageBuyQueryPageList(QueryRequest);
                RechargeList = queryResult.Items;
                // This is ceiling division. With TotalCount 45 and PageSize 20, 45 % 20 = 5, so
                // PageCount = 2 + 1 = 3. With 40 the remainder is 0, so PageCount = 2. With 0 rows
                // PageCount = 0.
                if (queryResult.TotalCount % QueryRequest.PageSize == 0)
                {
                    PageCount = queryResult.TotalCount / QueryRequest.PageSize;
                }
                else
                {
                    PageCount = queryResult.TotalCount / QueryRequest.PageSize + 1;
                }

                // Forces a re-render once the new list and page count are set.
                StateHasChanged();
                return true;
            });
        }
        //详情
        private async Task GoDetail(MemberCouponPackageBuyListResponse item)
        {
            // The order number is passed under nameof the dialog's OrderNo property, so the key
            // always matches the parameter name. The dialog's bool result is not used.
            DialogCompOption option = new DialogCompOption()
            {
                Title = "编辑会员信息",
                ModalClass = "m-bs-custom-modal m-bs-custom-modal--right",
                Size = Size.Large,
                ComponentParamters = new Dictionary<string, object>() { { nameof(MemberCouponPackageBuyDetailDialog.OrderNo), item.OrderNo } },
            };
            await AlertDialog.ShowDialog<MemberCouponPackageBuyDetailDialog, bool>(option);
        }
        //订单打印
        private async Task OnReprintInvoice(MemberCouponPackageBuyListResponse item)
        {
            await this.InvokeInLoading(async () =>
            {
                // Loads the full purchase detail by order number, because the list row does not
                // carry what the print job needs.
                MemberBuyCouponPackageResponse result = await new MemberApi().QueryBuyCouponPackageDetail(item.OrderNo);

                await new PrintService().PrintCouponPackageBuy(result);
                // The info message comes only after the print call has finished.
                await AlertDialog.ShowInfoMessage($"已发送打印指令");
                return true;
            });
        }
        private async Task GoRefund(MemberCouponPackageBuyListResponse item)
        {
            DialogCompOption option = new DialogCompOption()
            {
                Title = "编辑会员信息",
                Size = Size.Large,
                ComponentParamters = new Dictionary<string, object>() { { nameof(MemberRefundCouponPackageDialog.OrderNo), item.OrderNo } },
            };
            // Waits for the refund dialog to close before going on.
            var dialgoResult = await AlertDialog.ShowDialog<MemberRefundCouponPackageDialog, DialogResult>(option);
            // The list is reloaded only when the dialog returns Yes. OnSearch keeps the current
            // PageNum, so the user stays on the same page.
            if (dialgoResult == DialogResult.Yes)
            {
                await OnSearch();
            }
        }
        #endregion

        #region 页面布局
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Sequence numbers here are fixed per source position so Blazor's diffing can match
            // elements between renders. Nested helpers use regions so they can number from 0.
            builder.OpenElement(0, "section");
            builder.AddAttribute(1, "class", "m-table-layout");
            builder.AddAttribute(2, "data-flag", "MemberCouponPackageBuyListPage");

            //搜索栏
            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "m-table-layout__search-bar m-search-bar");
            // The date picker is wired by hand with Value, ValueChanged and ValueExpression, the
            // same trio that @bind-Value produces. ValueChanged writes only the page property.
            RenderSearchItem(builder, 5, "订单日期", dateBuilder =>
            {
                dateBuilder.OpenComponent<DateTimeRange>(0);
                dateBuilder.AddComponentParameter(1, "Class", "m-search-bar__bs-datetime-range");
                dateBuilder.AddComponentParameter(2, "Value", MaxMinDateTimeRangeValue);
                dateBuilder.AddComponentParameter(3, "ValueChanged", EventCallback.Factory.Create<DateTimeRangeValue>(this, value => MaxMinDateTimeRangeValue = value));
                dateBuilder.AddComponentParameter(4, "ValueExpression", (Expression<Func<DateTimeRangeValue>>)(() => MaxMinDateTimeRangeValue));
                dateBuilder.CloseComponent();
            });
            // Each text input gets the current field value, a setter that writes back into
            // QueryRequest, and an expression naming that same field.
            RenderSearchItem(builder, 6, "手机号码", TextInput(QueryRequest.Mobile, value => QueryRequest.Mobile = value, () => QueryRequest.Mobile));
            RenderSearchItem(builder, 7, "会员卡号", TextInput(QueryRequest.CardFaceNumber, value => QueryRequest.CardFaceNumber = value, () => QueryRequest.CardFaceNumber));
            RenderSearchItem(builder, 8, "会员姓名", TextInput(QueryRequest.MemberName, value => QueryRequest.MemberName = value, () => QueryRequest.MemberName));
            RenderSearchItem(builder, 9, "订单号", TextInput(QueryRequest.OrderNo, value => QueryRequest.OrderNo = value, () => QueryRequest.OrderNo));
            RenderSearchItem(builder, 10, "券包名称", TextInput(QueryRequest.PackageName, value => QueryRequest.PackageName = value, () => QueryRequest.PackageName));
            RenderSearchItem(builder, 11, "订单状态", SelectInput(OrderStatusItems, QueryRequest.OrderStatus, value => QueryRequest.OrderStatus = value, () => QueryRequest.OrderStatus));
            RenderSearchItem(builder, 12, "订单来源", SelectInput(SourceTypeItems, QueryRequest.SourceType, value => QueryRequest.SourceType = value, () => QueryRequest.SourceType));
            builder.OpenElement(13, "div");
            builder.AddAttribute(14, "class", "m-search-bar__item");
            builder.OpenElement(15, "button");
            builder.AddAttribute(16, "class", "m-search-bar__btn m-search-bar__btn--submit");
            // The search button goes through OnPageClick(1), so every new search starts from the
            // first page.
            builder.AddAttribute(17, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnPageClick(1)));
            builder.AddContent(18, "查询");
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            //列表
            builder.OpenElement(19, "div");
            builder.AddAttribute(20, "class", "m-table-layout__table-section");
            // A null list makes the lifted comparison false, so null and empty lists both fall to
            // the empty-state branch.
            if (RechargeList?.Count > 0)
            {
                builder.OpenElement(21, "div");
                builder.AddAttribute(22, "class", "m-table m-table-layout__table layout-table j-mouse-x-scroll j-mouse-y-scroll");
                builder.OpenElement(23, "table");
                builder.AddMarkupContent(24, TableHeadMarkup);
                builder.OpenElement(25, "tbody");
                foreach (var item in RechargeList)
                {
                    // The row number continues across pages. On page 3 with PageSize 20, the first
                    // row is (3 - 1) * 20 + 0 + 1 = 41. IndexOf scans the list and returns the
                    // first position equal to the item.
                    int rowNumber = (QueryRequest.PageNum - 1) * QueryRequest.PageSize + RechargeList.IndexOf(item) + 1;
                    // Every row uses sequence 26. RenderRow wraps each row in its own region, so
                    // the numbers inside rows do not clash.
                    RenderRow(builder, 26, item, rowNumber);
                }
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
                // Pagination appears only when there is more than one page. Its link click reuses
                // OnPageClick, which sets PageNum and searches again.
                if (PageCount > 1)
                {
                    builder.OpenComponent<Pagination>(27);
                    builder.AddComponentParameter(28, "Class", "m-table-layout__bs-pagination");
                    builder.AddComponentParameter(29, "PageCount", PageCount);
                    builder.AddComponentParameter(30, "OnPageLinkClick", new Func<int, Task>(OnPageClick));
                    builder.AddComponentParameter(32, "PageIndex", QueryRequest.PageNum);
                    builder.CloseComponent();
                }
            }
            else
            {
                builder.AddMarkupContent(31, "<div class=\"m-empty\"><span class=\"m-empty__text\">暂无数据</span></div>");
            }
            builder.CloseElement();
            builder.CloseElement();
        }

        //搜索项
        private static void RenderSearchItem(RenderTreeBuilder builder, int sequence, string label, RenderFragment control)
        {
            // The region lets each search item number its contents from 0, independent of the
            // sequence the caller passes in.
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "m-search-bar__item");
            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "m-search-bar__label");
            builder.AddContent(4, label);
            builder.CloseElement();
            builder.OpenElement(5, "div");
            builder.AddAttribute(6, "class", "m-search-bar__control");
            // The control fragment is rendered inside the control cell, after the label.
            builder.AddContent(7, control);
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseRegion();
        }

        //文本输入框
        private RenderFragment TextInput(string value, Action<string> setter, Expression<Func<string>> expression) => inputBuilder =>
        {
            // The value is captured when the fragment is created, so the input shows the field as
            // it was at the last render. The setter updates QueryRequest when the user changes the
            // text.
            inputBuilder.OpenComponent<BootstrapInput<string>>(0);
            inputBuilder.AddComponentParameter(1, "Class", "m-search-bar__bs-input");
            inputBuilder.AddComponentParameter(2, "Value", value);
            inputBuilder.AddComponentParameter(3, "ValueChanged", EventCallback.Factory.Create<string>(this, setter));
            inputBuilder.AddComponentParameter(4, "ValueExpression", expression);
            inputBuilder.CloseComponent();
        };

        //下拉框
        private RenderFragment SelectInput<TValue>(List<SelectedItem> items, TValue value, Action<TValue> setter, Expression<Func<TValue>> expression) => selectBuilder =>
        {
            // The generic TValue is taken from the bound QueryRequest field. Items, Value and the
            // setter must therefore agree with that field's type.
            selectBuilder.OpenComponent<Select<TValue>>(0);
            selectBuilder.AddComponentParameter(1, "Class", "m-search-bar__bs-select");
            selectBuilder.AddComponentParameter(2, "Items", items);
            selectBuilder.AddComponentParameter(3, "Value", value);
            selectBuilder.AddComponentParameter(4, "ValueChanged", EventCallback.Factory.Create<TValue>(this, setter));
            selectBuilder.AddComponentParameter(5, "ValueExpression", expression);
            selectBuilder.CloseComponent();
        };

        //表格行
        private void RenderRow(RenderTreeBuilder builder, int sequence, MemberCouponPackageBuyListResponse item, int rowNumber)
        {
            // The region isolates this row's numbering, so the fixed sequences below repeat safely
            // for every row.
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "tr");
            // AddCell uses sequence, sequence + 1 and sequence + 2, so calls step by 3 (1, 4, 7 …
            // 34). The action cell starts at 37 to stay clear of the last cell's 34 to 36.
            AddCell(builder, 1, rowNumber, "m-table__sticky-left");
            AddCell(builder, 4, item.OrderNo);
            AddCell(builder, 7, item.CreatedOn.ToDateString());
            AddCell(builder, 10, item.OrderStatus.GetDescription());
            AddCell(builder, 13, item.MemberName, "layout-table__td layout-table__td--text-wrap layout-table__td--name");
            AddCell(builder, 16, item.Mobile);
            AddCell(builder, 19, item.CardFaceNumber);
            AddCell(builder, 22, item.PackageName);
            AddCell(builder, 25, item.PayAmount);
            AddCell(builder, 28, item.SourceType.GetDescription());
            AddCell(builder, 31, item.CreatedName);
            AddCell(builder, 34, item.OperateTime);

            builder.OpenElement(37, "td");
            builder.AddAttribute(38, "class", "m-table__sticky-right");
            builder.OpenElement(39, "div");
            builder.AddAttribute(40, "class", "layout-table__btns");

            builder.OpenElement(41, "button");
            builder.AddAttribute(42, "class", "m-btn m-btn--primary m-btn--xs");
            // The lambda captures this row's item, so each button acts on its own order.
            builder.AddAttribute(43, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnReprintInvoice(item)));
            builder.AddContent(44, "补打");
            builder.CloseElement();

            // Refund is offered only to orders in the RefundSomeOrder state. Other states show
            // just reprint and details.
            if (item.OrderStatus == MemberOrderStatus.RefundSomeOrder)
            {
                builder.OpenElement(45, "button");
                builder.AddAttribute(46, "class", "m-btn m-btn--primary m-btn--xs");
                builder.AddAttribute(47, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => GoRefund(item)));
                builder.AddContent(48, "退款");
                builder.CloseElement();
            }

            builder.OpenElement(49, "button");
            builder.AddAttribute(50, "class", "m-btn m-btn--default m-btn--xs");
            builder.AddAttribute(51, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => GoDetail(item)));
            builder.AddContent(52, "详情");
            builder.CloseElement();

            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseRegion();
        }

        //单元格
        private static void AddCell(RenderTreeBuilder builder, int sequence, object content, string cssClass = null)
        {
            // For a cell at 13, the td uses 13, the optional class uses 14 and the content uses
            // 15. The slot for the class stays reserved even when no class is given.
            builder.OpenElement(sequence, "td");
            // When cssClass is null, no class attribute is written and the cell keeps the table's
            // default styling.
            if (cssClass != null)
            {
                builder.AddAttribute(sequence + 1, "class", cssClass);
            }
            // AddContent takes an object, so numbers, strings and formatted dates all go through
            // the same path.
            builder.AddContent(sequence + 2, content);
            builder.CloseElement();
        }
        #endregion
    }
}
