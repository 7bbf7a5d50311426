/*
 * Shows a searchable, paged list of deposit orders and lets staff open an order's details or
 * reprint its receipt. On first load the page builds default filters and drop-down data, then runs
 * one search. Each search sends ParamModel to DepositApi and keeps three results together: the
 * page of rows, the per-status counts used for the tabs, and the total count used by the pager.
 * The date, creator, type and keyword controls only change that shared state. A status tab, a page
 * button, the search button, or a detail dialog closed with Yes starts a new query. Reprinting
 * queues a local print task and then saves the task records.
 */
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using DALLALIN.RMS.Business;
using DALLALIN.RMS.Business.Apis;
using DALLALIN.RMS.Business.Infrastructure;
using DALLALIN.RMS.Business.Services.Print;
using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.BusinessLogicCommon.Enums.Booking;
using DALLALIN.RMS.BusinessLogicCommon.Models;
using static DALLALIN.RMS.BusinessLogicCommon.PrintModel.BasePrintModel;
using DALLALIN.RMS.BusinessLogicCommon.PrintModel.Deposit;
using DALLALIN.RMS.Common;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Models.ViewModels.Deposit;
using DALLALIN.RMS.POS.Components;
using DALLALIN.RMS.POS.Components.Cores;
using System.Linq.Expressions;
using PrintService = DALLALIN.RMS.Business.Services.Print.PrintService;
using DateTimeRange = BootstrapBlazor.Components.DateTimeRange;

namespace DALLALIN.RMS.POS.Pages.Deposit
{
    /// <summary>
    /// Hand-built render tree for the deposit order list. Every search replaces the list, the
    /// status counts and the total together, so the three always come from the same query.
    /// </summary>
    public class DepositOrderListPage : BaseComponent
    {
        /// <summary>
        /// 样式隔离属性
        /// </summary>
        private const string ScopeAttribute = "b-9rl6sljh7b";

        /// <summary>
        /// Starts as an empty list so the first render can run before the first search returns.
        /// </summary>
        private PagedList<DepositOrderListViewModel> DepositPageList = new PagedList<DepositOrderListViewModel>();

        /// <summary>
        /// Holds every filter and the current page; OnReset replaces the whole instance rather than
        /// clearing its fields.
        /// </summary>
        private DepositOrderListParamModel ParamModel = new DepositOrderListParamModel();

        /// <summary>
        /// 订金单状态集
        /// </summary>
        public List<DepositOrderListSummaryResponseModel.DepositOrderListStatusCountItem> DepositOrderStatusItems { get; set; } = new List<DepositOrderListSummaryResponseModel.DepositOrderListStatusCountItem>();

        #region 创建日期区间

        /// <summary>
        /// 创建日期区间
        /// </summary>
        private DateTimeRangeValue DateRange = new DateTimeRangeValue();

        /// <summary>
        /// 最大日期，当前营业日
        /// </summary>
        private DateTime MaxDate = DataCache.Instance.CurrentBusinessDate;
        #endregion 创建日期区间

        /// <summary>
        /// 搜索框关键词
        /// </summary>
        [Parameter]
        public string SearchKeyWord { get; set; }

        /// <summary>
        /// 订金类型切换
        /// </summary>
        public List<SelectedItem> DepositTypeItems { get; set; }

        /// <summary>
        /// 操作人切换
        /// </summary>
        public List<SelectedItem> CreateByItems { get; set; }

        /// <summary>
        /// OnDataInit must run before OnSearch, because the search reads the date range and
        /// ParamModel that OnReset sets up.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            // The setup is synchronous, so the delegate hands back an already completed task.
            await Invoke(() =>
            {
                OnDataInit();
                return Task.CompletedTask;
            });
            await OnSearch();
            await base.OnInitializedAsync();
        }

        /// <summary>
        /// 数据初始化
        /// </summary>
        private void OnDataInit()
        {
            // Reset comes first because it builds a fresh ParamModel with an empty keyword. The
            // incoming SearchKeyWord parameter is then copied in, so the first search already uses
            // it.
            OnReset();
            ParamModel.SearchKeyWord = SearchKeyWord;

            //订金创建人切换下拉数据
            CreateByItems = DataCache.Instance.Staffs.Select(x => new SelectedItem()
            {
                Value = x.StaffId.ToString(),
                Text = x.StaffName
            }).ToList();
            // The "all" entry goes at index 0 with value "0", which matches the CreateBy = 0
            // default set in OnReset, so that entry is selected after a reset.
            CreateByItems.Insert(0, new SelectedItem()
            {
                Value = "0",
                Text = "全部"
            });

            //订金类型下拉数据
            DepositTypeItems = Enum.GetValues<DepositType>().Select(x => new SelectedItem() { Text = x.GetDescription(), Value = ((int)x).ToString() }).ToList();
        }

        #region 查询

        /// <summary>
        /// Copied from the last result so the pager can work out the page count without going back
        /// to the paged list.
        /// </summary>
        private int totalCount = 0;
        /// <summary>
        /// 查询
        /// </summary>
        private async Task OnSearch()
        {
            // The date range is copied into ParamModel inside the search, not when the picker
            // changes. A date change therefore has no effect until the next query.
            await InvokeInLoadingWithLoadingTimer(async () =>
            {
                // The start date is sent as selected.
                ParamModel.BeginTime = this.DateRange.Start;
                // The end date goes through ToDateMaxString and ToDateTime before it is sent, so
                // it is not treated the same way as the start date.
                ParamModel.EndTime = (this.DateRange.End).ToDateMaxString().ToDateTime();

                // A new DepositApi is created for each search and is not kept between calls.
                DepositOrderListSummaryResponseModel result = await (new DepositApi()).GetDepositOrderListAsync(ParamModel);

                // Rows, status counts and total are all replaced from one response, so the tabs,
                // the table and the pager stay consistent with each other.
                DepositPageList = result.PagedList;
                DepositOrderStatusItems = result.StatusCountList;
                totalCount = DepositPageList.TotalCount;
            }, "加载中，请稍候...");
        }

        #endregion 查询

        #region 按状态查询

        /// <summary>
        /// 状态选择变更
        /// </summary>
        /// <param name="status"></param>
        /// <returns></returns>
        private async Task OnStatusChange(DepositOrderStatus status)
        {
            // Changing the status goes back to page 1. The new status may have fewer rows than the
            // current page offset.
            ParamModel.Status = status;
            // For example, if the user was on page 4 and the new status has 12 orders, page 4
            // would be empty; page 1 shows the first 10.
            ParamModel.PageNum = 1;
            await OnSearch();
        }

        #endregion 按状态查询

        #region 重置

        /// <summary>
        /// 搜索条件重置
        /// </summary>
        private void OnReset()
        {
            //【创建日期】重置
            this.DateRange.Start = DataCache.Instance.CurrentBusinessDate;
            // The range is changed in place, so DateRange stays the same object that the picker is
            // bound to. Both ends start on the current business date, so the first search covers
            // one day.
            this.DateRange.End = DataCache.Instance.CurrentBusinessDate;

            // A new instance drops every earlier selection. PageSize 10 here controls the row
            // numbering and the page count in the render tree.
            ParamModel = new DepositOrderListParamModel()
            {
                Type = DepositType.全部,
                Status = DepositOrderStatus.全部,
                CreateBy = 0,
                BeginTime = this.DateRange.Start,
                EndTime = this.DateRange.End,
                SearchKeyWord = "",
                PageNum = 1,
                PageSize = 10
            };
        }

        #endregion 重置

        #region 分页

        /// <summary>
        /// 分页切换
        /// </summary>
        /// <param name="page"></param>
        private async Task OnPageChanged(int page)
        {
            // This is the only route by which the page number changes before a search. It is used
            // by the search button (page 1) and by the previous and next buttons.
            ParamModel.PageNum = page;
            await OnSearch();
        }

        #endregion 分页

        #region 详情

        /// <summary>
        /// The order id is passed to the dialog as a component parameter. The list is reloaded only
        /// when the dialog returns Yes.
        /// </summary>
        private async Task ShowDetail(long depositOrderId)
        {
            // The modal classes and Size.Medium control how the dialog is laid out; IsKeyboard
            // lets the keyboard interact with it.
            var option = new DialogCompOption()
            {
                Title = "订金详情",
                ModalClass = "m-bs-custom-modal m-bs-custom-modal--right",
                IsKeyboard = true,
                Size = Size.Medium,
                ComponentParamters = new Dictionary<string, object>()
                {
                    ["DepositOrderId"] = depositOrderId
                }
            };
            // The dialog type and the result type are both fixed here, so DepositDetailDialog must
            // return a DialogResult.
            var dialogResult = await AlertDialog.ShowDialog<DepositDetailDialog, DialogResult>(option);
            // When the result is anything other than Yes, the current list and page stay as they
            // are and no query is made.
            if (dialogResult == DialogResult.Yes)
            {
                // Going back to page 1 after a Yes keeps the view valid even if the order's change
                // moves it out of the current filter.
                ParamModel.PageNum = 1;
                await OnSearch();
            }
        }

        #endregion 详情

        #region 补打

        /// <summary>
        /// The reprint is built only from the list row, with no extra lookup. The operator printed
        /// is the user signed in now, not the one who created the order.
        /// </summary>
        private Task OnReprint(DepositOrderListViewModel item)
        {
            // The task is queued first and then saved. The success message is shown only after
            // both calls finish.
            return InvokeInLoadingWithLoadingTimer(async () =>
            {
                //补打订金
                DALLALIN.RMS.Business.Services.Print.PrintService printService = new PrintService();
                //添加小票打印任务到本地打印表
                await printService.AddTicketPrintTask(new DepositPrintModel()
                {
                    OrgName = ShopConfig.Instance.ShopName,
                    TableNo = item.TableName,
                    DepositNumber = item.SerialNumber,
                    DepositType = item.TypeDes,
                    CustomerName = item.CustomerName,
                    CustomerPhone = item.CustomerPhone,
                    Remark = item.Remark,
                    OperatorName = ServiceContext.Current.User.DisplayName,
                    PayRecords = [
                        new PaymentRecord()
                        {
                            // Two payment records are printed. The first carries only the total.
                            // The second carries the payment method together with the same
                            // ReceiveAmount value.
                            PayTotalAmount=item.ReceiveAmount.DecimalToStr()
                        },
                        new PaymentRecord()
                        {
                            PaymentPatternName=item.PaymentPatternName,
                            PayAmount=item.ReceiveAmount.DecimalToStr()
                        }
                    ]

                }, PrintTicketType.订金单);
                //保存打印任务到数据中心
                await printService.BatchSaveRecord();
                // This message follows the saved print record, so it confirms the task was queued
                // and saved, not that paper came out of the printer.
                await AlertDialog.ShowInfoMessage("打印成功");
            }, "加载中，请稍候...");
        }

        #endregion 补打

        #region 页面布局

        /// <summary>
        /// The sequence numbers act as fixed position markers that the renderer uses to match old
        /// and new output. Inside loops the same numbers repeat on every pass by design. A new
        /// element needs its own new numbers.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Root section of the page. It is closed by the last CloseElement at the end of the
            // method.
            builder.OpenElement(0, "section");
            builder.AddAttribute(1, "class", "deposit-order");
            builder.AddAttribute(2, "data-flag", "DepositOrderListPage");
            // The scope attribute is added with no value, so the element gets a bare attribute
            // that the scoped CSS selectors match.
            builder.AddAttribute(3, ScopeAttribute);

            //搜索栏
            builder.OpenElement(4, "section");
            // The header holds the four filters and the search button.
            builder.AddAttribute(5, "class", "deposit-order__header");
            builder.AddAttribute(6, ScopeAttribute);
            builder.OpenElement(7, "div");
            builder.AddAttribute(8, "class", "second-search-nav");
            builder.AddAttribute(9, ScopeAttribute);
            builder.OpenElement(10, "div");
            builder.AddAttribute(11, "class", "m-search-bar theme-dark search-bar ");
            builder.AddAttribute(12, ScopeAttribute);

            //创建日期
            builder.OpenElement(13, "div");
            builder.AddAttribute(14, "class", "m-search-bar__item");
            builder.AddAttribute(15, ScopeAttribute);
            // The label is written as a fixed markup string, so it repeats the scope attribute
            // text inline.
            builder.AddMarkupContent(16, "<div class=\"m-search-bar__label\" b-9rl6sljh7b>创建日期</div>\r\n                    ");
            builder.OpenElement(17, "div");
            builder.AddAttribute(18, "class", "m-search-bar__control");
            builder.AddAttribute(19, ScopeAttribute);
            // The date picker is bound to DateRange. Changing it never starts a search by itself.
            builder.OpenComponent<DateTimeRange>(20);
            builder.AddComponentParameter(21, "Class", "m-search-bar__bs-datetime-range");
            builder.AddComponentParameter(22, "ShowSidebar", true);
            builder.AddComponentParameter(23, "AutoCloseClickSideBar", true);
            builder.AddComponentParameter(24, "ViewMode", DatePickerViewMode.Date);
            builder.AddComponentParameter(25, "DateFormat", "yyyy-MM-dd");
            // The business date captured in MaxDate is the latest day that can be picked.
            builder.AddComponentParameter(26, "MaxValue", MaxDate);
            // The earliest day is 30 days before it. For example, a business date of the 31st
            // allows the 1st of that month up to the 31st.
            builder.AddComponentParameter(27, "MinValue", MaxDate.AddDays(-30));
            builder.AddComponentParameter(28, "RenderMode", DateTimeRangeRenderMode.Double);
            // With no clear button, the range cannot be emptied, so the search always has both a
            // start and an end.
            builder.AddComponentParameter(29, "ShowClearButton", false);
            builder.AddComponentParameter(30, "Value", DateRange);
            // The callback replaces DateRange with the object the picker returns. OnReset later
            // sets the start and end on that object.
            builder.AddComponentParameter(31, "ValueChanged", EventCallback.Factory.Create<DateTimeRangeValue>(this, value => DateRange = value));
            builder.AddComponentParameter(32, "ValueExpression", (Expression<Func<DateTimeRangeValue>>)(() => DateRange));
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(33, "\r\n\r\n                ");

            //创建人
            builder.OpenElement(34, "div");
            builder.AddAttribute(35, "class", "m-search-bar__item");
            builder.AddAttribute(36, ScopeAttribute);
            builder.AddMarkupContent(37, "<div class=\"m-search-bar__label\" b-9rl6sljh7b>创建人</div>\r\n                    ");
            builder.OpenElement(38, "div");
            builder.AddAttribute(39, "class", "m-search-bar__control");
            builder.AddAttribute(40, ScopeAttribute);
            // The Select is typed as long to match ParamModel.CreateBy, while its Items hold
            // StaffId values as strings.
            builder.OpenComponent<Select<long>>(41);
            builder.AddComponentParameter(42, "Class", "m-search-bar__bs-select");
            builder.AddComponentParameter(43, "Items", CreateByItems);
            builder.AddComponentParameter(44, "ShowSearch", true);
            builder.AddComponentParameter(45, "IsPopover", (bool?)true);
            builder.AddComponentParameter(46, "DisplayText", "string");
            // Binding to ParamModel means a reset is reflected the next time the page renders.
            builder.AddComponentParameter(47, "Value", ParamModel.CreateBy);
            // The creator, type and keyword filters write straight into ParamModel but take effect
            // only on the next search, which starts again from page 1.
            builder.AddComponentParameter(48, "ValueChanged", EventCallback.Factory.Create<long>(this, value => ParamModel.CreateBy = value));
            builder.AddComponentParameter(49, "ValueExpression", (Expression<Func<long>>)(() => ParamModel.CreateBy));
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(50, "\r\n\r\n                ");

            //订金类型
            builder.OpenElement(51, "div");
            builder.AddAttribute(52, "class", "m-search-bar__item");
            builder.AddAttribute(53, ScopeAttribute);
            builder.AddMarkupContent(54, "<div class=\"m-search-bar__label\" b-9rl6sljh7b>订金类型</div>\r\n                    ");
            builder.OpenElement(55, "div");
            builder.AddAttribute(56, "class", "m-search-bar__control");
            builder.AddAttribute(57, ScopeAttribute);
            // The type list is built from every DepositType value, including the "all" value that
            // OnReset selects.
            builder.OpenComponent<Select<DepositType>>(58);
            builder.AddComponentParameter(59, "Class", "m-search-bar__bs-select");
            builder.AddComponentParameter(60, "Items", DepositTypeItems);
            builder.AddComponentParameter(61, "Value", ParamModel.Type);
            builder.AddComponentParameter(62, "ValueChanged", EventCallback.Factory.Create<DepositType>(this, value => ParamModel.Type = value));
            builder.AddComponentParameter(63, "ValueExpression", (Expression<Func<DepositType>>)(() => ParamModel.Type));
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(64, "\r\n\r\n                ");

            //订单查找
            builder.OpenElement(65, "div");
            builder.AddAttribute(66, "class", "m-search-bar__item");
            builder.AddAttribute(67, ScopeAttribute);
            builder.AddMarkupContent(68, "<div class=\"m-search-bar__label\" b-9rl6sljh7b>订单查找</div>\r\n                    ");
            builder.OpenElement(69, "div");
            builder.AddAttribute(70, "class", "m-search-bar__control");
            builder.AddAttribute(71, ScopeAttribute);
            // The keyword box searches several fields at once, as listed in the placeholder. A new
            // value waits for the search button.
            builder.OpenComponent<DallalinInput>(72);
            builder.AddComponentParameter(73, "Class", "m-search-bar__dallalin-input search-bar__dallalin-input--longwidth");
            builder.AddComponentParameter(74, "ShowClear", true);
            builder.AddComponentParameter(75, "ShowKeyBoard", true);
            builder.AddComponentParameter(76, "PlaceHolder", "顾客名称/手机号码/订金单号/扫描二维码/消费订单号");
            builder.AddComponentParameter(77, "Value", ParamModel.SearchKeyWord);
            builder.AddComponentParameter(78, "ValueChanged", EventCallback.Factory.Create<string>(this, value => ParamModel.SearchKeyWord = value));
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(79, "\r\n\r\n            ");

            //查询按钮
            builder.OpenElement(80, "div");
            builder.AddAttribute(81, "class", "search-bar-btns");
            builder.AddAttribute(82, ScopeAttribute);
            builder.OpenElement(83, "button");
            builder.AddAttribute(84, "class", "search-bar-btns__btn");
            // The search button returns to page 1, so a narrower filter never asks for a page
            // beyond the new result count.
            builder.AddAttribute(85, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnPageChanged(1)));
            builder.AddAttribute(86, ScopeAttribute);
            builder.AddMarkupContent(87, "查询");
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(88, "\r\n\r\n    ");

            //列表区域
            builder.OpenElement(89, "section");
            builder.AddAttribute(90, "class", "deposit-order__body");
            builder.AddAttribute(91, ScopeAttribute);
            builder.OpenElement(92, "div");
            builder.AddAttribute(93, "class", "body-layout");
            builder.AddAttribute(94, ScopeAttribute);

            //状态页签
            builder.OpenElement(95, "div");
            builder.AddAttribute(96, "class", "body-layout__header");
            builder.AddAttribute(97, ScopeAttribute);
            builder.OpenElement(98, "div");
            builder.AddAttribute(99, "class", "search-tab");
            builder.AddAttribute(100, ScopeAttribute);
            // One tab is drawn for each status count the last search returned. The tab whose
            // status equals ParamModel.Status gets the selected class.
            foreach (var statusItem in DepositOrderStatusItems)
            {
                builder.OpenElement(101, "div");
                builder.AddAttribute(102, "class", "search-tab__item " + (statusItem.Status == ParamModel.Status ? "selected" : ""));
                // Each pass of the foreach gets its own statusItem variable, so each tab's handler
                // passes its own status.
                builder.AddAttribute(103, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnStatusChange(statusItem.Status)));
                builder.AddAttribute(104, ScopeAttribute);
                builder.AddContent(105, statusItem.StatusDes);
                builder.CloseElement();
            }
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(106, "\r\n            ");

            builder.OpenElement(107, "div");
            builder.AddAttribute(108, "class", "body-layout__body");
            builder.AddAttribute(109, ScopeAttribute);
            // When the result has no list or an empty list, the empty-state markup is shown and
            // the pager is skipped.
            if (DepositPageList?.Items?.Any() == true)
            {
                // Row numbers continue across pages. For example, page 3 with page size 10 starts
                // at 20, so the first row shows 21.
                int rowNumber = (ParamModel.PageNum - 1) * ParamModel.PageSize;
                builder.OpenElement(110, "div");
                builder.AddAttribute(111, "class", "body-layout__body-main");
                builder.AddAttribute(112, ScopeAttribute);
                builder.OpenElement(113, "div");
                builder.AddAttribute(114, "class", "m-table m-table--h-100 deposit-order-table j-mouse-x-scroll j-mouse-y-scroll");
                builder.AddAttribute(115, ScopeAttribute);
                builder.OpenElement(116, "table");
                builder.AddAttribute(117, ScopeAttribute);
                // The header markup is one fixed string of ten columns. Each row below must add
                // its cells in the same order.
                builder.AddMarkupContent(118, "<thead b-9rl6sljh7b><tr b-9rl6sljh7b><th class b-9rl6sljh7b>行号</th>\r\n                                        <th b-9rl6sljh7b>顾客名称</th>\r\n                                        <th b-9rl6sljh7b>手机号码</th>\r\n                                        <th b-9rl6sljh7b>订金单编号</th>\r\n                                        <th b-9rl6sljh7b>订金类型</th>\r\n                                        <th b-9rl6sljh7b>订金金额(元)</th>\r\n                                        <th b-9rl6sljh7b>订金状态</th>\r\n                                        <th b-9rl6sljh7b>剩余可用金额(元)</th>\r\n                                        <th b-9rl6sljh7b>创建时间</th>\r\n                                        <th class b-9rl6sljh7b>操作</th></tr></thead>\r\n                                ");
                builder.OpenElement(119, "tbody");
                builder.AddAttribute(120, ScopeAttribute);
                foreach (var item in DepositPageList.Items)
                {
                    builder.OpenElement(121, "tr");
                    builder.AddAttribute(122, ScopeAttribute);

                    builder.OpenElement(123, "td");
                    builder.AddAttribute(124, "class");
                    builder.AddAttribute(125, ScopeAttribute);
                    // The number is increased before it is shown, which makes the numbering start
                    // at 1 on each page.
                    builder.AddContent(126, ++rowNumber);
                    builder.CloseElement();
                    builder.AddMarkupContent(127, "\r\n                                            ");

                    builder.OpenElement(128, "td");
                    builder.AddAttribute(129, ScopeAttribute);
                    builder.AddContent(130, item?.CustomerName ?? "");
                    builder.CloseElement();
                    builder.AddMarkupContent(131, "\r\n                                            ");

                    builder.OpenElement(132, "td");
                    builder.AddAttribute(133, ScopeAttribute);
                    builder.AddContent(134, item?.CustomerPhone ?? "");
                    builder.CloseElement();
                    builder.AddMarkupContent(135, "\r\n                                            ");

                    builder.OpenElement(136, "td");
                    builder.AddAttribute(137, ScopeAttribute);
                    builder.AddContent(138, item?.SerialNumber ?? "");
                    builder.CloseElement();
                    builder.AddMarkupContent(139, "\r\n                                            ");

                    builder.OpenElement(140, "td");
                    builder.AddAttribute(141, ScopeAttribute);
                    builder.AddContent(142, item?.TypeDes ?? "");
                    builder.CloseElement();
                    builder.AddMarkupContent(143, "\r\n                                            ");

                    builder.OpenElement(144, "td");
                    builder.AddAttribute(145, ScopeAttribute);
                    // The deposit amount is shown as the raw value, while the remaining amount
                    // below is formatted with two decimals.
                    builder.AddContent(146, item.ReceiveAmount);
                    builder.CloseElement();
                    builder.AddMarkupContent(147, "\r\n                                            ");

                    builder.OpenElement(148, "td");
                    builder.AddAttribute(149, ScopeAttribute);
                    builder.AddContent(150, item?.StatusDes ?? "");
                    builder.CloseElement();
                    builder.AddMarkupContent(151, "\r\n                                            ");

                    builder.OpenElement(152, "td");
                    builder.AddAttribute(153, ScopeAttribute);
                    builder.AddContent(154, item?.RemainAmount.ToString("F2") ?? "0");
                    builder.CloseElement();
                    builder.AddMarkupContent(155, "\r\n                                            ");

                    builder.OpenElement(156, "td");
                    builder.AddAttribute(157, ScopeAttribute);
                    // The creation time is shown to the minute.
                    builder.AddContent(158, item?.CreatedOn.ToString("yyyy-MM-dd HH:mm") ?? "-");
                    builder.CloseElement();
                    builder.AddMarkupContent(159, "\r\n                                            ");

                    //操作
                    builder.OpenElement(160, "td");
                    builder.AddAttribute(161, "class");
                    builder.AddAttribute(162, ScopeAttribute);
                    builder.OpenElement(163, "div");
                    builder.AddAttribute(164, "class", "deposit-order-table__btns");
                    builder.AddAttribute(165, ScopeAttribute);
                    builder.OpenElement(166, "button");
                    builder.AddAttribute(167, "class", "m-btn m-btn--default m-btn--xs deposit-order-table__btn");
                    // Each row's handler captures that row's id, which is the value passed on to
                    // the detail dialog.
                    builder.AddAttribute(168, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => ShowDetail(item.Id)));
                    builder.AddAttribute(169, ScopeAttribute);
                    builder.AddMarkupContent(170, "详情");
                    builder.CloseElement();
                    // Reprint is offered only for unused or partly used deposits. Orders in other
                    // statuses show just the detail button.
                    if (item?.Status == DepositOrderStatus.未使用 || item?.Status == DepositOrderStatus.部分使用)
                    {
                        builder.OpenElement(171, "button");
                        builder.AddAttribute(172, "class", "m-btn m-btn--default m-btn--xs deposit-order-table__btn");
                        // The whole row object is passed on, because OnReprint builds the printed
                        // receipt from its fields.
                        builder.AddAttribute(173, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnReprint(item)));
                        builder.AddAttribute(174, ScopeAttribute);
                        builder.AddMarkupContent(175, "补打凭证");
                        builder.CloseElement();
                    }
                    builder.CloseElement();
                    builder.CloseElement();
                    builder.CloseElement();
                }
                // Closes tbody, table, the table wrapper and the main body block, in that order.
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();

                //分页
                if (totalCount > ParamModel.PageSize)
                {
                    // This is a ceiling division. For example, 25 results with a page size of 10
                    // gives (25 + 9) / 10 = 3 pages.
                    int pageCount = (totalCount + ParamModel.PageSize - 1) / ParamModel.PageSize;
                    builder.OpenElement(176, "div");
                    builder.AddAttribute(177, "class", "m-pagination-2 pagination-2");
                    builder.AddAttribute(178, ScopeAttribute);
                    builder.OpenElement(179, "button");
                    builder.AddAttribute(180, "class", "m-pagination-2__prev");
                    // Disabling the button on page 1 stops this handler from asking for page 0.
                    builder.AddAttribute(181, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnPageChanged(ParamModel.PageNum - 1)));
                    builder.AddAttribute(182, "disabled", ParamModel.PageNum == 1);
                    builder.AddAttribute(183, ScopeAttribute);
                    builder.AddMarkupContent(184, "\r\n                                上一页\r\n                            ");
                    builder.CloseElement();
                    builder.AddMarkupContent(185, "\r\n                            ");
                    builder.OpenElement(186, "div");
                    builder.AddAttribute(187, "class", "m-pagination-2__page");
                    builder.AddAttribute(188, ScopeAttribute);
                    // Shows the current page and the total, for example "2/3".
                    builder.AddContent(189, $"{ParamModel.PageNum}/{pageCount}");
                    builder.CloseElement();
                    builder.AddMarkupContent(190, "\r\n                            ");
                    builder.OpenElement(191, "button");
                    builder.AddAttribute(192, "class", "m-pagination-2__next");
                    builder.AddAttribute(193, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnPageChanged(ParamModel.PageNum + 1)));
                    // Using >= disables the next button on the last page, and on any page number
                    // beyond the count.
                    builder.AddAttribute(194, "disabled", ParamModel.PageNum >= pageCount);
                    builder.AddAttribute(195, ScopeAttribute);
                    builder.AddMarkupContent(196, "\r\n                                下一页\r\n                            ");
                    builder.CloseElement();
                    builder.CloseElement();
                }
            }
            else
            {
                // Shown when the search returned no rows, including before any data has loaded.
                builder.AddMarkupContent(197, "<div class=\"m-empty\" b-9rl6sljh7b><span class=\"m-empty__text\" b-9rl6sljh7b>暂无数据</span></div>");
            }
            // Closes the body block, the layout, the body section and the root section.
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }

        #endregion 页面布局
    }
}
