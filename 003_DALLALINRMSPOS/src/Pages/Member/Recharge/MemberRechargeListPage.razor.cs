/*
 * Shows a paged, filterable list of member stored-value orders with per-row actions for
 * reprinting, refunds, invoicing, invoice reversal and details. On initialisation it fills the
 * three filter option lists and loads page 1. Every load then runs through OnPageClick and
 * OnSearch: OnSearch checks the operator's permission, copies the date range into QueryRequest,
 * calls the member API and works out PageCount. QueryRequest is the shared state: the search
 * controls write into it directly, pagination sets PageNum, and row numbering reads PageNum and
 * PageSize. The markup is built by hand with RenderTreeBuilder, and the helpers open regions so
 * their own sequence numbers can restart at 0.
 */
using System.Linq.Expressions;

using BootstrapBlazor.Components;

using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

using DALLALIN.RMS.Business.Apis;
using DALLALIN.RMS.Business.Services.Print;
using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.BusinessLogicCommon.Enums.Member;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Models.Enums.Invoice;
using DALLALIN.RMS.Models.ParamModel.Member;
using DALLALIN.RMS.Models.ResponseModel.Member;
using DALLALIN.RMS.Models.ViewModels;
using DALLALIN.RMS.POS.Components;
using DALLALIN.RMS.POS.Components.Cores;
using DALLALIN.RMS.POS.Cores;
using DALLALIN.RMS.POS.WinForms.Controls;

using DialogResult = BootstrapBlazor.Components.DialogResult;
using MouseEventArgs = Microsoft.AspNetCore.Components.Web.MouseEventArgs;
using Size = BootstrapBlazor.Components.Size;
using PrintService = DALLALIN.RMS.Business.Services.Print.PrintService;



namespace DALLALIN.RMS.POS.Pages.Member.Recharge
{
    /// <summary>
    /// 会员储值列表
    /// </summary>
    public class MemberRechargeListPage : BasePage
    {
        /// <summary>
        /// Number of pages from the last successful search, found by ceiling division in OnSearch.
        /// It stays 0 until then, and the pager is drawn only when it is above 1.
        /// </summary>
        private int PageCount { get; set; } = 0;

        /// <summary>
        /// Bound two-way to the DateTimeRange control. It is null until a range is chosen, and in
        /// that case OnSearch sends null begin and end times.
        /// </summary>
        private DateTimeRangeValue MaxMinDateTimeRangeValue { get; set; }

        /// <summary>
        /// Rows of the current page. It is null before the first load, and the render then takes
        /// the same path as an empty list and shows the no-data message.
        /// </summary>
        private List<MemberRechargeListResponse> RechargeList { get; set; }


        /// <summary>
        /// 查询实体
        /// </summary>
        [Parameter] public QueryRechargePageListParamModel QueryRequest { get; set; }

        /// <summary>
        /// Options for the order-status select. They are filled by SelectedItemInit, and each value
        /// is an enum's integer written as a string.
        /// </summary>
        private List<SelectedItem> OrderStatusItems { get; set; } = new List<SelectedItem>();

        private List<SelectedItem> BusinessTypeItems { get; set; } = new List<SelectedItem>();

        private List<SelectedItem> SourceTypeItems { get; set; } = new List<SelectedItem>();

        /// <summary>
        /// Uses a QueryRequest passed in as a parameter if there is one, otherwise makes a new one.
        /// The options are filled before page 1 is loaded so that the selects have items on the
        /// first render.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            if (QueryRequest == null)
            {
                // PageSize must not be zero, because OnSearch divides by it to get the page count
                // and BuildRechargeTable multiplies by it for row numbers.
                QueryRequest = new QueryRechargePageListParamModel() { PageSize = 20 };
            }
            await SelectedItemInit();
            await OnPageClick(1);
            await base.OnInitializedAsync();
        }

        /// <summary>
        /// Builds the three option lists in memory with no I/O. Each enum value is cast to int and
        /// then turned into a string, so the options match the integer filter values held in
        /// QueryRequest.
        /// </summary>
        private async Task SelectedItemInit()
        {
            // In each list, the value "0" stands for no filter.
            OrderStatusItems = new List<SelectedItem>()
            {
                new SelectedItem
                {
                    Text = "全部",
                    Value = "0"
                },
                new SelectedItem
                {
                    Text = MemberOrderStatus.Recharge.GetDescription(),
                    Value = ((int)MemberOrderStatus.Recharge).ToString()
                },
                new SelectedItem
                {
                    Text = MemberOrderStatus.Refund.GetDescription(),
                    Value = ((int)MemberOrderStatus.Refund).ToString()
                },
                new SelectedItem
                {
                    Text = MemberOrderStatus.WriteOff.GetDescription(),
                    Value = ((int)MemberOrderStatus.WriteOff).ToString()
                }
            };

            // Business-type filter. Its texts come from each enum member's description, and its
            // values are the members' integers as strings.
            BusinessTypeItems = new List<SelectedItem>()
            {
                new SelectedItem
                {
                    Text = "全部",
                    Value = "0"
                },
                new SelectedItem
                {
                    Text = DALLALIN.RMS.BusinessLogicCommon.Enums.BusinessType.MemberExpensePayment.GetDescription(),
                    Value = ((int)DALLALIN.RMS.BusinessLogicCommon.Enums.BusinessType.MemberExpensePayment).ToString(),
                },
                new SelectedItem
                {
                    Text = DALLALIN.RMS.BusinessLogicCommon.Enums.BusinessType.MemberRecharge.GetDescription(),
                    Value = ((int)DALLALIN.RMS.BusinessLogicCommon.Enums.BusinessType.MemberRecharge).ToString(),
                },
                new SelectedItem
                {
                    Text = DALLALIN.RMS.BusinessLogicCommon.Enums.BusinessType.MemberSend.GetDescription(),
                    Value = ((int)DALLALIN.RMS.BusinessLogicCommon.Enums.BusinessType.MemberSend).ToString(),
                },
                new SelectedItem
                {
                    Text = DALLALIN.RMS.BusinessLogicCommon.Enums.BusinessType.MemberDepositsReceived.GetDescription(),
                    Value = ((int)DALLALIN.RMS.BusinessLogicCommon.Enums.BusinessType.MemberDepositsReceived).ToString(),
                },
                new SelectedItem
                {
                    Text = DALLALIN.RMS.BusinessLogicCommon.Enums.BusinessType.MemberStageRecharge.GetDescription(),
                    Value = ((int)DALLALIN.RMS.BusinessLogicCommon.Enums.BusinessType.MemberStageRecharge).ToString(),
                },
                new SelectedItem
                {
                    Text = DALLALIN.RMS.BusinessLogicCommon.Enums.BusinessType.MemberDepositsReceivedSend.GetDescription(),
                    Value = ((int)DALLALIN.RMS.BusinessLogicCommon.Enums.BusinessType.MemberDepositsReceivedSend).ToString(),
                },
                new SelectedItem
                {
                    Text = DALLALIN.RMS.BusinessLogicCommon.Enums.BusinessType.MemberPayment.GetDescription(),
                    Value = ((int)DALLALIN.RMS.BusinessLogicCommon.Enums.BusinessType.MemberPayment).ToString(),
                },
            };

            // Source filter over terminal types. Unlike the other lists, its labels are fixed text
            // rather than enum descriptions.
            SourceTypeItems = new List<SelectedItem>()
            {
                new SelectedItem
                {
                    Text = "全部",
                    Value = "0"
                },
                new SelectedItem
                {
                    Text = "POS",
                    Value = ((int)BusinessLogicCommon.Enums.TerminalType.Pos).ToString(),
                },
                new SelectedItem
                {
                    Text = "扫码点餐",
                    Value = ((int)BusinessLogicCommon.Enums.TerminalType.QRCodeOrderPos).ToString(),
                },
                new SelectedItem
                {
                    Text = "Web后台",
                    Value = ((int)BusinessLogicCommon.Enums.TerminalType.Admin).ToString(),
                },
            };

            // Lets the method keep its async Task signature although nothing in it waits; it
            // completes at once.
            await Task.CompletedTask;
        }

        /// <summary>
        /// The only way into OnSearch from the UI. The query button passes 1, so a new filter
        /// always starts at the first page, while the pager passes the page that was picked.
        /// </summary>
        private async Task OnPageClick(int pageIndex)
        {
            QueryRequest.PageNum = pageIndex;
            await OnSearch();
        }

        private async Task OnSearch()
        {
            // The permission check runs on every search and page change. When it fails, the method
            // returns early and leaves RechargeList and PageCount as they were.
            var verify = await RightVerifyPower(DALLALIN.RMS.BusinessLogicCommon.Enums.Role.PosOperateType.ChongZhiList);
            if (!verify)
            {
                return;
            }
            // The date control writes only MaxMinDateTimeRangeValue, so the range reaches the
            // query here, at search time. Changing the dates alone does not reload the list.
            QueryRequest.BeginTime = MaxMinDateTimeRangeValue?.Start;
            QueryRequest.EndTime = MaxMinDateTimeRangeValue?.End;

            await InvokeInLoading(async () =>
            {
                var memberApi = new MemberApi();
                PageData<MemberRechargeListResponse> list = await memberApi.RechargeQueryPageList(QueryRequest);
                this.RechargeList = list.Items;
                // Ceiling division. With a TotalCount of 45 and a PageSize of 20, 45 % 20 is 5, so
                // 45 / 20 + 1 gives 3 pages. A TotalCount of 40 gives exactly 2, and a TotalCount
                // of 0 gives 0, which hides the pager.
                if (list.TotalCount % QueryRequest.PageSize == 0)
                {
                    this.PageCount = list.TotalCount / QueryRequest.PageSize;
                }
                else
                {
                    this.PageCount = (list.TotalCount / QueryRequest.PageSize) + 1;
                }
                return true;
            }, "加载中，请稍候...");
        }

        /// <summary>
        /// Opens the detail dialog with only the order number. Its bool result is ignored, and the
        /// list is not reloaded afterwards.
        /// </summary>
        private async Task GoDetail(MemberRechargeListResponse item)
        {
            DialogCompOption options = new()
            {
                Title = "编辑会员信息",
                Size = Size.Large,
                ModalClass = "m-bs-custom-modal m-bs-custom-modal--right",
                ComponentParamters = new Dictionary<string, object?>
                {
                    [nameof(MemberRechargeDetailDialog.OrderNo)] = item.OrderNo,

                }
            };
            await AlertDialog.ShowDialog<MemberRechargeDetailDialog, bool>(options);
        }

        /// <summary>
        /// 开票电子
        /// </summary>
        private async Task OnOpenInvoice(MemberRechargeListResponse item)
        {
            // Hands the dialog service and the order number to the shared invoicing helper. The
            // list is not refreshed afterwards, so the row's invoice buttons keep showing the old
            // status until the next search.
            await UIHelper.MemberRechargeOpenInvoice(AlertDialog, item.OrderNo);
        }

        /// <summary>
        /// 冲红
        /// </summary>
        private async Task InvoiceFlushRed(MemberRechargeListResponse item)
        {
            // Reversing an invoice needs its own permission, which is checked before the record
            // dialog is opened.
            var verify = await RightVerifyPower(DALLALIN.RMS.BusinessLogicCommon.Enums.Role.PosOperateType.FlushredInvoice);
            if (!verify)
            {
                return;
            }
            // Opens the full-screen invoice record dialog for this card and order. The result is
            // ignored, so the list is not reloaded.
            DialogCompOption options = new()
            {
                Title = "储值开票记录",
                FullScreen = true,
                ModalClass = "m-bs-fullscreen-modal",
                Size=Size.ExtraExtraLarge,
                ComponentParamters = new Dictionary<string, object?>
                {
                    [nameof(MemberRechargeInvoiceRecordDialog.CardId)] = item.CardId,
                    [nameof(MemberRechargeInvoiceRecordDialog.OrderNo)] = item.OrderNo,
                }
            };
            await AlertDialog.ShowDialog<MemberRechargeInvoiceRecordDialog, bool>(options);
        }

        /// <summary>
        /// Fetches the order's detail by order number and passes it to the print service. The
        /// confirmation message appears only after the print call has returned.
        /// </summary>
        private async Task OnReprint(MemberRechargeListResponse item)
        {
            await InvokeInLoading(async () =>
            {
                var memberApi = new MemberApi();
                var detail = await memberApi.RechargeDetail(item.OrderNo);
                var printSvc = new PrintService();
                await printSvc.PrintMemberRecharge(detail);                
                await AlertDialog.ShowInfoMessage("已发送打印指令");
                return true;
            }, "加载中，请稍候...");
        }

        /// <summary>
        /// 退款
        /// </summary>
        private async Task GoRefund(MemberRechargeListResponse item)
        {
            // The refund dialog gets both the order number and the card id of the row.
            DialogCompOption options = new()
            {
                Title = "编辑会员信息",
                Size = Size.Large,
                ComponentParamters = new Dictionary<string, object?>
                {
                    [nameof(MemberRefundRechargeDialog.OrderNo)] = item.OrderNo,
                    [nameof(MemberRefundRechargeDialog.CardId)] = item.CardId
                }
            };
            var dialogResult = await AlertDialog.ShowDialog<MemberRefundRechargeDialog, DialogResult>(options);
            // The list is reloaded only when the refund is confirmed with Yes. The reload keeps
            // the current PageNum and runs the permission check again.
            if (dialogResult == DialogResult.Yes)
            {
                await OnSearch();
            }
        }

        /// <summary>
        /// Builds a section that holds a search-bar div and a table-section div. The fixed sequence
        /// numbers identify each position for Blazor's diff, and the helpers open regions so their
        /// inner numbers do not clash with these.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "section");
            builder.AddAttribute(1, "class", "m-table-layout");
            builder.AddAttribute(2, "data-flag", "MemberRechargeListPage");

            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "m-table-layout__search-bar m-search-bar");
            // Each control fragment reads the current QueryRequest value when the tree is built.
            // Its setter writes the user's input straight back into QueryRequest.
            AddSearchItem(builder, 5, "订单日期", DateRangeControl());
            AddSearchItem(builder, 6, "手机号码", TextInputControl(QueryRequest.Mobile, value => QueryRequest.Mobile = value, false));
            AddSearchItem(builder, 7, "会员姓名", TextInputControl(QueryRequest.MemberName, value => QueryRequest.MemberName = value, false));
            AddSearchItem(builder, 8, "订单号", TextInputControl(QueryRequest.OrderNo, value => QueryRequest.OrderNo = value, true));
            AddSearchItem(builder, 9, "订单状态", SelectControl(OrderStatusItems, QueryRequest.OrderStatus, value => QueryRequest.OrderStatus = value, () => QueryRequest.OrderStatus));
            AddSearchItem(builder, 10, "充值类型", SelectControl(BusinessTypeItems, QueryRequest.BusinessType, value => QueryRequest.BusinessType = value, () => QueryRequest.BusinessType));
            AddSearchItem(builder, 11, "订单来源", SelectControl(SourceTypeItems, QueryRequest.SourceType, value => QueryRequest.SourceType = value, () => QueryRequest.SourceType));
            builder.OpenElement(12, "div");
            builder.AddAttribute(13, "class", "m-search-bar__item");
            // Querying always goes back to page 1 with the filters as they now stand.
            AddButton(builder, 14, "m-search-bar__btn m-search-bar__btn--submit", "查询", () => OnPageClick(1));
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(15, "div");
            builder.AddAttribute(16, "class", "m-table-layout__table-section");
            // A null list and an empty list both fall through to the else branch.
            if (RechargeList?.Count > 0)
            {
                BuildRechargeTable(builder, 17);
                if (PageCount > 1)
                {
                    builder.OpenComponent<DallalinPagination>(18);
                    builder.AddComponentParameter(19, "ClassName", "m-table-layout__pagination-2");
                    builder.AddComponentParameter(20, "PageCount", PageCount);
                    // A page picked in the pager goes through OnPageClick, which sets PageNum
                    // before searching.
                    builder.AddComponentParameter(21, "OnGotoPage", EventCallback.Factory.Create<int>(this, pageIndex => OnPageClick(pageIndex)));
                    builder.AddComponentParameter(22, "ShowPageInfo", true);
                    // Shows the PageNum that was set by the last OnPageClick.
                    builder.AddComponentParameter(24, "CurrentPage", QueryRequest.PageNum);
                    builder.CloseComponent();
                }
            }
            else
            {
                // Shown before the first load, when a search finds nothing, and when RechargeList
                // is still null.
                builder.AddMarkupContent(23, "<div class=\"m-empty\"><span class=\"m-empty__text\">暂无数据</span></div>");
            }
            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// Renders the header and one row per item inside a region. Every row reuses the same
        /// sequence numbers because each row comes from the same positions in the loop.
        /// </summary>
        private void BuildRechargeTable(RenderTreeBuilder builder, int sequence)
        {
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "m-table m-table-layout__table layout-table j-mouse-x-scroll j-mouse-y-scroll");
            builder.OpenElement(2, "table");
            // The header is fixed markup whose column order must match the cells added for each
            // row below.
            builder.AddMarkupContent(3,
                "<thead><tr>" +
                "<th class=\"m-table__sticky-left\">序号</th>" +
                "<th>订单号</th>" +
                "<th>订单日期</th>" +
                "<th>订单状态</th>" +
                "<th>会员姓名</th>" +
                "<th>手机号码</th>" +
                "<th>卡面号</th>" +
                "<th>订单金额</th>" +
                "<th>充值类型</th>" +
                "<th>充值渠道</th>" +
                "<th>操作人</th>" +
                "<th>操作时间</th>" +
                "<th class=\"m-table__sticky-right\">操作</th>" +
                "</tr></thead>");
            builder.OpenElement(4, "tbody");
            for (var i = 0; i < RechargeList.Count; i++)
            {
                var item = RechargeList[i];
                // Continuous numbering across pages. For example, on PageNum 3 with PageSize 20,
                // the first row (i = 0) is numbered (3 - 1) * 20 + 0 + 1 = 41.
                var rowNumber = (QueryRequest.PageNum - 1) * QueryRequest.PageSize + i + 1;

                builder.OpenElement(5, "tr");
                AddCell(builder, 6, rowNumber, "m-table__sticky-left");
                AddCell(builder, 7, item.OrderNo);
                // Only the date part of CreatedOn is shown. The full time shown later comes from
                // OperateTime.
                AddCell(builder, 8, item.CreatedOn.ToString("yyyy-MM-dd"));
                AddCell(builder, 9, item.OrderStatus.GetDescription());
                AddCell(builder, 10, item.MemberName, "layout-table__td layout-table__td--text-wrap layout-table__td--name");
                AddCell(builder, 11, item.Mobile);
                AddCell(builder, 12, item.CardFaceNumber);
                AddCell(builder, 13, item.SelfAmount);
                AddCell(builder, 14, item.BusinessTypeStr);
                AddCell(builder, 15, item.SourceType.GetDescription());
                AddCell(builder, 16, item.SalesName);
                AddCell(builder, 17, item.OperateTime);

                builder.OpenElement(18, "td");
                builder.AddAttribute(19, "class", "m-table__sticky-right");
                builder.OpenElement(20, "div");
                builder.AddAttribute(21, "class", "layout-table__btns");
                // Reprint is offered on every row whatever its status.
                AddButton(builder, 22, "m-btn m-btn--primary m-btn--xs", "补打", () => OnReprint(item));
                // Refund is offered only for these four business types, and only while the order
                // is still in Recharge status and its SettlementSelfAmount is above zero.
                if (item.BusinessType == BusinessType.MemberRecharge
                    || item.BusinessType == BusinessType.MemberSend
                    || item.BusinessType == BusinessType.MemberPackageRecharge
                    || item.BusinessType == BusinessType.MemberDepositsReceivedSend)
                {
                    if (item.OrderStatus == MemberOrderStatus.Recharge && item.SettlementSelfAmount > 0)
                    {
                        AddButton(builder, 23, "m-btn m-btn--primary m-btn--xs", "退款", () => GoRefund(item));
                    }
                }
                // Invoiced rows offer reversal. FlushedRed and NotInvoiced rows offer a new
                // invoice, except stage recharges. Any other invoice status shows neither button.
                if (item.InvoiceStatus == InvoiceStatus.Invoiced)
                {
                    AddButton(builder, 24, "m-btn m-btn--primary m-btn--xs", "冲红", () => InvoiceFlushRed(item));
                }
                else if (item.InvoiceStatus == InvoiceStatus.FlushedRed || item.InvoiceStatus == InvoiceStatus.NotInvoiced)
                {
                    if (item.BusinessType != BusinessType.MemberStageRecharge)
                    {
                        AddButton(builder, 25, "m-btn m-btn--primary m-btn--xs", "开票", () => OnOpenInvoice(item));
                    }
                }
                // Details is offered on every row and always comes last.
                AddButton(builder, 26, "m-btn m-btn--default m-btn--xs", "详情", () => GoDetail(item));
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
            }
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseRegion();
        }

        /// <summary>
        /// Wraps a label and an input fragment in the search-bar item markup. The region lets
        /// callers pass one sequence number while the inner numbers start at 0.
        /// </summary>
        private static void AddSearchItem(RenderTreeBuilder builder, int sequence, string label, RenderFragment control)
        {
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "m-search-bar__item");
            builder.AddMarkupContent(2, $"<div class=\"m-search-bar__label\">{label}</div>");
            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "m-search-bar__control");
            builder.AddContent(5, control);
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseRegion();
        }

        /// <summary>
        /// The class attribute is added only when cssClass is given. The content is passed as an
        /// object, so both numbers and strings can be shown.
        /// </summary>
        private static void AddCell(RenderTreeBuilder builder, int sequence, object content, string cssClass = null)
        {
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "td");
            if (cssClass != null)
            {
                builder.AddAttribute(1, "class", cssClass);
            }
            builder.AddContent(2, content);
            builder.CloseElement();
            builder.CloseRegion();
        }

        /// <summary>
        /// The callback is created with this component as its receiver, so Blazor re-renders the
        /// page once the async handler has finished.
        /// </summary>
        private void AddButton(RenderTreeBuilder builder, int sequence, string cssClass, string text, Func<Task> onClick)
        {
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "button");
            builder.AddAttribute(1, "class", cssClass);
            builder.AddAttribute(2, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, onClick));
            builder.AddContent(3, text);
            builder.CloseElement();
            builder.CloseRegion();
        }

        /// <summary>
        /// Binds the DateTimeRange with Value, ValueChanged and ValueExpression. A change only
        /// stores the new range in MaxMinDateTimeRangeValue, and it takes effect on the next
        /// search.
        /// </summary>
        private RenderFragment DateRangeControl() => builder =>
        {
            builder.OpenComponent<DateTimeRange>(0);
            builder.AddComponentParameter(1, "Class", "m-search-bar__bs-datetime-range");
            builder.AddComponentParameter(2, "Value", MaxMinDateTimeRangeValue);
            builder.AddComponentParameter(3, "ValueChanged", EventCallback.Factory.Create<DateTimeRangeValue>(this, value => MaxMinDateTimeRangeValue = value));
            builder.AddComponentParameter(4, "ValueExpression", (Expression<Func<DateTimeRangeValue>>)(() => MaxMinDateTimeRangeValue));
            builder.CloseComponent();
        };

        /// <summary>
        /// Only the order-number field asks for the numeric keyboard. Every field has an on-screen
        /// keyboard, a clear button and a 50-character limit, and a change only updates
        /// QueryRequest.
        /// </summary>
        private RenderFragment TextInputControl(string value, Action<string> setValue, bool numericKeyBoard) => builder =>
        {
            builder.OpenComponent<DallalinInput>(0);
            if (numericKeyBoard)
            {
                builder.AddComponentParameter(1, "KeyBoardType", KeyBoardType.数字);
            }
            builder.AddComponentParameter(2, "Class", "m-search-bar__dallalin-input");
            builder.AddComponentParameter(3, "ShowKeyBoard", true);
            builder.AddComponentParameter(4, "ShowClear", true);
            builder.AddComponentParameter(5, "MaxLength", 50);
            builder.AddComponentParameter(6, "Value", value);
            builder.AddComponentParameter(7, "ValueChanged", EventCallback.Factory.Create<string>(this, setValue));
            builder.CloseComponent();
        };

        /// <summary>
        /// Generic over the type of the QueryRequest property it binds. The items, current value,
        /// setter and expression are passed together as the Select's two-way binding parameters.
        /// </summary>
        private RenderFragment SelectControl<TValue>(List<SelectedItem> items, TValue value, Action<TValue> setValue, Expression<Func<TValue>> valueExpression) => builder =>
        {
            builder.OpenComponent<Select<TValue>>(0);
            builder.AddComponentParameter(1, "Class", "m-search-bar__bs-select");
            builder.AddComponentParameter(2, "Items", items);
            builder.AddComponentParameter(3, "Value", value);
            builder.AddComponentParameter(4, "ValueChanged", EventCallback.Factory.Create<TValue>(this, setValue));
            builder.AddComponentParameter(5, "ValueExpression", valueExpression);
            builder.CloseComponent();
        };
    }
}
