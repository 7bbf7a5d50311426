/*
 * Renders the credit customer list of the point-of-sale UI by building the Blazor render tree by
 * hand. The page has three parts: a filter header, status tabs with a create button, and a paged
 * table of customers with edit, detail and repay actions. All query state lives in ParamModel, and
 * the header controls only write into it. The query button, tab clicks, page changes and a
 * confirmed create/edit dialog all end in OnSearch. OnSearch calls CreditApi once and replaces the
 * page list, status counts and total from that one response, and rendering then reads these fields
 * back.
 */
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using DALLALIN.RMS.BusinessLogicCommon.Enums.Credit;
using DALLALIN.RMS.BusinessLogicCommon.Enums.Role;
using DALLALIN.RMS.BusinessLogicCommon.Models;
using DALLALIN.RMS.Business.Apis;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Models.ViewModels.Credit;
using DALLALIN.RMS.POS.Components;
using DALLALIN.RMS.POS.Components.Cores;
using DALLALIN.RMS.POS.WinForms.Controls;
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace DALLALIN.RMS.POS.Pages.Credit
{
    /// <summary>
    /// Uses BasePage's loading wrapper, navigation, permission check and dialog service. Its markup
    /// comes from the BuildRenderTree override below, whose sequence numbers are all chosen by
    /// hand.
    /// </summary>
    public class CreditCustomerListShowPage : BasePage
    {
        /// <summary>
        /// Added as a valueless attribute to every built element and written into every raw markup
        /// string, so scoped CSS selectors that match on this attribute reach hand-built content
        /// too.
        /// </summary>
        private const string CssScope = "b-xpvc6nxjlr";

        /// <summary>
        /// Starts as an empty instance and is replaced whole by each OnSearch. BuildBody checks
        /// Items with null-conditionals, so an unset or empty list renders the empty state.
        /// </summary>
        public PagedList<CreditCustomerListViewModel> CreditCustomerPageList
            = new PagedList<CreditCustomerListViewModel>();

        /// <summary>
        /// The single source of query state (filters, current tab in CustomerUseType, PageNum and
        /// PageSize), posted as-is to the API by OnSearch.
        /// </summary>
        public CreditCustomerListParamModel ParamModel = new CreditCustomerListParamModel();

        /// <summary>
        /// Drives the status tabs and is replaced on each search, so the tabs follow the latest
        /// counts. It is empty until the first load, so no tabs render before then.
        /// </summary>
        public List<CreditCustomerListSummaryResponse.CreditCustomerStatusCountItem> StatusCountList { get; set; } = new();
        /// <summary>
        /// Option values are the enum members' integer values written as strings, because
        /// SelectedItem carries its Value as text.
        /// </summary>
        private List<SelectedItem> SourceTypeSelectItems = new()
        {
            new SelectedItem { Text = "全部", Value = ((int)CreditCustomerSourceType.全部).ToString() },
            new SelectedItem { Text = "门店自建", Value = ((int)CreditCustomerSourceType.门店自建).ToString() },
        };
        private List<SelectedItem> TypeSelectItems = new()
        {
            new SelectedItem { Text = "全部", Value = ((int)CreditCustomerType.全部).ToString() },
            new SelectedItem { Text = "个人", Value = ((int)CreditCustomerType.个人).ToString() },
            new SelectedItem { Text = "企业", Value = ((int)CreditCustomerType.企业).ToString() },
        };
        /// <summary>
        /// Copied from the page list's TotalCount on each search and used only to compute the
        /// pager's page count.
        /// </summary>
        int totalCount;

        /// <summary>
        /// 搜索会员记录
        /// </summary>
        [Parameter]
        public EventCallback<(int, string)> OnSearchCustomerRecord { get; set; }

        /// <summary>
        /// Loads the first result set before base initialization. Until that load completes, the
        /// empty initial collections render no tabs and show the empty-state placeholder.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            await OnSearch();
            await base.OnInitializedAsync();
        }

        private async Task OnSearch()
        {
            // The fetch runs inside the base page's loading wrapper with a waiting message. The
            // list, tab counts and total are all assigned from the same response, so they stay in
            // step.
            await InvokeInLoadingWithLoadingTimer(async () =>
            {
                var response = await new CreditApi().GetCreditCustomerListAsync(ParamModel);
                CreditCustomerPageList = response.PagedList;
                StatusCountList = response.StatusCountList;
                totalCount = CreditCustomerPageList.TotalCount;
            }, "加载中，请稍候...");
        }

        /// <summary>
        /// 重置表单
        /// </summary>
        private void OnReset()
        {
            // Called after a confirmed create or edit. It clears keyword, type and source type,
            // sets the tab selector to 0 and returns to page 1 before the reload.
            ParamModel.SearchKeyWord = "";
            ParamModel.Type = CreditCustomerType.全部;
            ParamModel.SourceType = CreditCustomerSourceType.全部;
            ParamModel.CustomerUseType = 0;
            ParamModel.PageNum = 1;
        }

        /// <summary>
        /// Switching tabs reloads immediately, unlike the header filters, and returns to the
        /// first page.
        /// </summary>
        public async Task OnCustomerUseTypeChanged(int value)
        {
            // PageNum is reset because the old page may not exist in the new tab's results, for
            // example page 5 when the new tab has only 2 pages.
            ParamModel.CustomerUseType = value;
            ParamModel.PageNum = 1;
            await OnSearch();
        }

        /// <summary>
        /// 返回
        /// </summary>
        private void GoBack()
        {
            NavigateToPage("navigation-menu");
        }

        /// <summary>
        /// 展示创建/编辑弹窗
        /// </summary>
        private async Task ShowCustomerCreateDialogAsync(long creditCustomerId)
        {
            // Returns without opening anything or reloading when the permission check for creating
            // or editing credit customers fails.
            if (!await RightVerifyPower(PosOperateType.挂账客户创建编辑))
                return;

            // An id of 0 means a new customer and gives the 新增 title, while any other id edits
            // that customer. The id reaches the dialog through a parameter dictionary keyed by
            // nameof, so renaming the dialog's property keeps the key in sync.
            var option = new DialogCompOption
            {
                Title = $"{(creditCustomerId == 0 ? "新增" : "修改")}挂账客户",
                IsKeyboard = true,
                Size = Size.Large,
                ComponentParamters = new Dictionary<string, object>
                {
                    { nameof(CreditCustomerCreateDialog.CreditCustomerId), creditCustomerId },
                }
            };
            // Only a Yes result refreshes: filters are reset and the list reloaded so the new or
            // edited customer appears. Any other result leaves the current filters and page as
            // they were.
            if (await AlertDialog.ShowDialog<CreditCustomerCreateDialog, DialogResult>(option)
                == DialogResult.Yes)
            {
                OnReset();
                await OnSearch();

            }
        }

        /// <summary>
        /// Shared by the pager and the query button, which passes 1, so applying header filters
        /// always starts again from the first page.
        /// </summary>
        private async Task OnPageChanged(int page)
        {
            ParamModel.PageNum = page;
            await OnSearch();
        }

        private void CustomerRecord(string phone)
        {
            // Raises the parent's callback with 1 and the row's phone. The returned task is not
            // awaited, so this handler returns before the parent's work completes.
            OnSearchCustomerRecord.InvokeAsync((1, phone));
        }

        private void Repay(long customerId)
        {
            // Leaves this page for the repayment route, carrying the customer's Id in the path.
            NavigateToPage($"credit-payment/{customerId}");
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Root section. Each helper below opens and closes its own elements in matched pairs,
            // so the single CloseElement at the end balances only this section.
            builder.OpenElement(0, "section");
            builder.AddAttribute(1, "class", "credit-repayment-record");
            builder.AddAttribute(2, "data-flag", "CreditCustomerListShowPage");
            builder.AddAttribute(3, CssScope);

            // Header then body, in this order, keeps the hand-written sequence numbers rising
            // through the tree: the header uses 4–77 and the body 79–188.
            BuildSearchHeader(builder);
            BuildBody(builder);

            builder.CloseElement();
        }

        /// <summary>
        /// 查询条件区域
        /// </summary>
        private void BuildSearchHeader(RenderTreeBuilder builder)
        {
            builder.OpenElement(4, "section");
            builder.AddAttribute(5, "class", "credit-repayment-record__header");
            builder.AddAttribute(6, CssScope);

            builder.OpenElement(7, "div");
            builder.AddAttribute(8, "class", "second-search-nav");
            builder.AddAttribute(9, CssScope);

            builder.OpenElement(10, "div");
            builder.AddAttribute(11, "class", "m-search-bar theme-dark search-bar");
            builder.AddAttribute(12, CssScope);

            // 客户来源
            OpenSearchItem(builder, 13, "客户来源");
            // Source-type filter. Its change callback only writes ParamModel, so nothing reloads
            // until 查询 is clicked.
            builder.OpenComponent<Select<CreditCustomerSourceType>>(20);
            builder.AddComponentParameter(21, "class", "m-search-bar__bs-select search-bar__bs-select");
            builder.AddComponentParameter(22, "Items", SourceTypeSelectItems);
            builder.AddComponentParameter(23, "Value", ParamModel.SourceType);
            builder.AddComponentParameter(24, "ValueChanged",
                EventCallback.Factory.Create<CreditCustomerSourceType>(this, value => ParamModel.SourceType = value));
            // ValueExpression names the bound field alongside Value and ValueChanged, the same
            // trio that @bind-Value produces for a component.
            builder.AddComponentParameter(25, "ValueExpression",
                (Expression<Func<CreditCustomerSourceType>>)(() => ParamModel.SourceType));
            builder.CloseComponent();
            CloseSearchItem(builder);

            // 客户类型
            OpenSearchItem(builder, 27, "客户类型");
            // OpenSearchItem at 27 consumes 27–33, so this component starts at 34, following the
            // same pattern as the source select.
            builder.OpenComponent<Select<CreditCustomerType>>(34);
            builder.AddComponentParameter(35, "class", "m-search-bar__bs-select search-bar__bs-select");
            builder.AddComponentParameter(36, "Items", TypeSelectItems);
            builder.AddComponentParameter(37, "Value", ParamModel.Type);
            builder.AddComponentParameter(38, "ValueChanged",
                EventCallback.Factory.Create<CreditCustomerType>(this, value => ParamModel.Type = value));
            builder.AddComponentParameter(39, "ValueExpression",
                (Expression<Func<CreditCustomerType>>)(() => ParamModel.Type));
            builder.CloseComponent();
            CloseSearchItem(builder);

            // 挂账客户
            OpenSearchItem(builder, 41, "挂账客户");
            // Keyword box whose placeholder lists name, phone or the phone's last four digits. It
            // requests the 数字 keyboard type and, like the selects, only updates ParamModel.
            builder.OpenComponent<DallalinInput>(48);
            builder.AddComponentParameter(49, "Class", "m-search-bar__dallalin-input search-bar__dallalin-input");
            builder.AddComponentParameter(50, "PlaceHolder", "挂账人姓名/手机号/手机号后4位");
            builder.AddComponentParameter(51, "ShowClear", true);
            builder.AddComponentParameter(52, "KeyBoardType", KeyBoardType.数字);
            builder.AddComponentParameter(53, "Value", ParamModel.SearchKeyWord);
            builder.AddComponentParameter(54, "ValueChanged",
                EventCallback.Factory.Create<string>(this, value => ParamModel.SearchKeyWord = value));
            builder.CloseComponent();
            CloseSearchItem(builder);

            // 客户备注
            OpenSearchItem(builder, 56, "客户备注");
            // Remark filter, using the 手写 keyboard type instead of 数字. It writes to
            // ParamModel.Remark without reloading.
            builder.OpenComponent<DallalinInput>(63);
            builder.AddComponentParameter(64, "Class", "m-search-bar__dallalin-input search-bar__dallalin-input");
            builder.AddComponentParameter(65, "ShowClear", true);
            builder.AddComponentParameter(66, "KeyBoardType", KeyBoardType.手写);
            builder.AddComponentParameter(67, "Value", ParamModel.Remark);
            builder.AddComponentParameter(68, "ValueChanged",
                EventCallback.Factory.Create<string>(this, value => ParamModel.Remark = value));
            builder.CloseComponent();
            CloseSearchItem(builder);

            // Closes the m-search-bar div; the buttons div below is its sibling inside
            // second-search-nav.
            builder.CloseElement();

            builder.OpenElement(70, "div");
            builder.AddAttribute(71, "class", "search-bar-btns");
            builder.AddAttribute(72, CssScope);
            builder.OpenElement(73, "button");
            builder.AddAttribute(74, "class", "search-bar-btns__btn");
            // Querying goes through OnPageChanged(1), so new filters start from the first page
            // instead of the page currently shown.
            builder.AddAttribute(75, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnPageChanged(1)));
            builder.AddAttribute(76, CssScope);
            builder.AddContent(77, "查询");
            builder.CloseElement();
            builder.CloseElement();

            // Closes second-search-nav, then the header section.
            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// 开始一个查询项（标签 + 控件容器）
        /// </summary>
        private static void OpenSearchItem(RenderTreeBuilder builder, int sequence, string label)
        {
            // Each call uses seven consecutive sequence numbers from sequence upward, so callers
            // skip seven before the next frame. For example, 13 uses 13–19 and the select starts
            // at 20. The label is raw markup, so the scope attribute is written into the string by
            // hand. The control div is left open for the caller's component.
            builder.OpenElement(sequence, "div");
            builder.AddAttribute(sequence + 1, "class", "m-search-bar__item");
            builder.AddAttribute(sequence + 2, CssScope);
            builder.AddMarkupContent(sequence + 3, $"<div class=\"m-search-bar__label\" {CssScope}>{label}</div>");
            builder.OpenElement(sequence + 4, "div");
            builder.AddAttribute(sequence + 5, "class", "m-search-bar__control");
            builder.AddAttribute(sequence + 6, CssScope);
        }

        /// <summary>
        /// Must follow every OpenSearchItem. It closes the control div first, then the item div.
        /// </summary>
        private static void CloseSearchItem(RenderTreeBuilder builder)
        {
            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// 列表区域
        /// </summary>
        private void BuildBody(RenderTreeBuilder builder)
        {
            builder.OpenElement(79, "section");
            builder.AddAttribute(80, "class", "credit-repayment-record__body");
            builder.AddAttribute(81, CssScope);

            builder.OpenElement(82, "div");
            builder.AddAttribute(83, "class", "body-layout");
            builder.AddAttribute(84, CssScope);

            builder.OpenElement(85, "div");
            builder.AddAttribute(86, "class", "body-layout__header");
            builder.AddAttribute(87, CssScope);
            builder.OpenElement(88, "div");
            builder.AddAttribute(89, "class", "tab-row");
            builder.AddAttribute(90, CssScope);

            builder.OpenElement(91, "div");
            builder.AddAttribute(92, "class", "search-tab");
            builder.AddAttribute(93, CssScope);
            // One tab per status count entry, with the same sequence numbers reused on every pass,
            // as the renderer allows inside a loop. A tab gets "selected" when its CustomerUseType
            // equals the current filter value.
            foreach (var item in StatusCountList)
            {
                builder.OpenElement(94, "div");
                builder.AddAttribute(95, "class",
                    "search-tab__item " + (ParamModel.CustomerUseType == item.CustomerUseType ? "selected" : ""));
                // In C# the foreach variable is new on each pass, so each tab's lambda passes its
                // own CustomerUseType.
                builder.AddAttribute(96, "onclick",
                    EventCallback.Factory.Create<MouseEventArgs>(this, () => OnCustomerUseTypeChanged(item.CustomerUseType)));
                builder.AddAttribute(97, CssScope);
                builder.AddContent(98, item.DisplayName);
                builder.CloseElement();
            }
            builder.CloseElement();

            // Opens the dialog with id 0, which is create mode.
            builder.OpenElement(100, "button");
            builder.AddAttribute(101, "class", "m-btn m-btn--md m-btn--primary");
            builder.AddAttribute(102, "onclick",
                EventCallback.Factory.Create<MouseEventArgs>(this, () => ShowCustomerCreateDialogAsync(0)));
            builder.AddAttribute(103, CssScope);
            builder.AddContent(104, "新增挂账客户");
            builder.CloseElement();

            // Closes tab-row, then body-layout__header.
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(106, "div");
            builder.AddAttribute(107, "class", "body-layout__body");
            builder.AddAttribute(108, CssScope);

            // Null-safe on both the page list and its Items. A null list or zero items falls to
            // the 暂无数据 placeholder, and no pager is rendered.
            if (CreditCustomerPageList?.Items?.Count > 0)
            {
                BuildCustomerTable(builder);

                builder.OpenComponent<DallalinPagination>(182);
                builder.AddComponentParameter(183, "ClassName", "m-table-layout__pagination-2");
                // Page count rounds up. With totalCount 45 and PageSize 20, 45 / 20.0 = 2.25,
                // which gives 3 pages. The 1d factor forces floating-point division; integer
                // division would give 2 and drop the last partial page.
                builder.AddComponentParameter(184, "PageCount", (int)Math.Ceiling(totalCount * 1d / ParamModel.PageSize));
                builder.AddComponentParameter(185, "CurrentPage", ParamModel.PageNum);
                builder.AddComponentParameter(186, "OnGotoPage", EventCallback.Factory.Create<int>(this, OnPageChanged));
                builder.AddComponentParameter(187, "ShowPageInfo", true);
                builder.CloseComponent();
            }
            else
            {
                builder.AddMarkupContent(188,
                    $"<div class=\"m-empty\" {CssScope}><div class=\"m-empty__text\" {CssScope}>暂无数据</div></div>");
            }

            // Closes body-layout__body, body-layout and the body section, in that order.
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// 挂账客户表格
        /// </summary>
        private void BuildCustomerTable(RenderTreeBuilder builder)
        {
            // Count of rows on earlier pages. It is incremented before each row is written, so
            // page 3 at PageSize 20 numbers its rows from 41.
            int rowNumber = (ParamModel.PageNum - 1) * ParamModel.PageSize;

            builder.OpenElement(109, "div");
            builder.AddAttribute(110, "class", "body-layout__body-main");
            builder.AddAttribute(111, CssScope);
            builder.OpenElement(112, "div");
            builder.AddAttribute(113, "class",
                "m-table m-table--h-100 m-table--layout-fixed credit-customer-table j-mouse-x-scroll j-mouse-y-scroll");
            builder.AddAttribute(114, CssScope);
            builder.OpenElement(115, "table");
            builder.AddAttribute(116, CssScope);

            // The header is a single markup string. Its ten columns must stay in the same order as
            // the ten cells written per row below.
            builder.AddMarkupContent(117,
                $"<thead {CssScope}><tr {CssScope}>" +
                $"<th class=\"m-table__sticky-left\" {CssScope}>行号</th>" +
                $"<th {CssScope}>挂账客户姓名</th>" +
                $"<th {CssScope}>手机号码</th>" +
                $"<th {CssScope}>已挂账金额(元)</th>" +
                $"<th {CssScope}>总挂账额度(元)</th>" +
                $"<th {CssScope}>剩余可挂账额度(元)</th>" +
                $"<th {CssScope}>客户来源</th>" +
                $"<th {CssScope}>客户类型</th>" +
                $"<th {CssScope}>客户备注</th>" +
                $"<th class=\"m-table__sticky-right\" {CssScope}>操作</th>" +
                "</tr></thead>");

            builder.OpenElement(118, "tbody");
            builder.AddAttribute(119, CssScope);
            // Sequence numbers 120–181 repeat for every row.
            foreach (var item in CreditCustomerPageList.Items)
            {
                builder.OpenElement(120, "tr");
                builder.AddAttribute(121, CssScope);

                builder.OpenElement(122, "td");
                builder.AddAttribute(123, "class", "m-table__sticky-left");
                builder.AddAttribute(124, CssScope);
                builder.AddContent(125, ++rowNumber);
                builder.CloseElement();

                // AddCell takes three sequence numbers, so successive calls step by four (127,
                // 131, 135 and so on), leaving one unused number between cells.
                AddCell(builder, 127, item.Name);
                AddCell(builder, 131, item.Phone);
                // Amounts use two fixed decimals, so 1234.5 shows as 1234.50.
                AddCell(builder, 135, item.PendingRepaymentAmount.ToString("F2"));
                AddCell(builder, 139, item.CreditLimitAmount.ToString("F2"));
                AddCell(builder, 143, item.RemainAmount.ToString("F2"));
                AddCell(builder, 147, item.SourceType.GetDescription());
                AddCell(builder, 151, item.Type.GetDescription());
                AddCell(builder, 155, item.Remark);

                // The action cell is pinned right through m-table__sticky-right, matching the
                // header's last column.
                builder.OpenElement(159, "td");
                builder.AddAttribute(160, "class", "m-table__sticky-right");
                builder.AddAttribute(161, CssScope);
                builder.OpenElement(162, "div");
                builder.AddAttribute(163, "class", "credit-customer-table__btns");
                builder.AddAttribute(164, CssScope);

                builder.OpenElement(165, "button");
                builder.AddAttribute(166, "class", "m-btn m-btn--default m-btn--xs credit-customer-table__btn");
                builder.AddAttribute(167, "onclick",
                    EventCallback.Factory.Create<MouseEventArgs>(this, () => ShowCustomerCreateDialogAsync(item.Id)));
                builder.AddAttribute(168, CssScope);
                builder.AddContent(169, "编辑");
                builder.CloseElement();

                builder.OpenElement(171, "button");
                builder.AddAttribute(172, "class", "m-btn m-btn--default m-btn--xs credit-customer-table__btn");
                builder.AddAttribute(173, "onclick",
                    EventCallback.Factory.Create<MouseEventArgs>(this, () => CustomerRecord(item.Phone)));
                builder.AddAttribute(174, CssScope);
                builder.AddContent(175, "详情");
                builder.CloseElement();

                builder.OpenElement(177, "button");
                builder.AddAttribute(178, "class", "m-btn m-btn--primary m-btn--xs credit-customer-table__btn");
                builder.AddAttribute(179, "onclick",
                    EventCallback.Factory.Create<MouseEventArgs>(this, () => Repay(item.Id)));
                builder.AddAttribute(180, CssScope);
                builder.AddContent(181, "还款");
                builder.CloseElement();

                // Closes the button div, the action cell and the row.
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
            }
            // Closes tbody; the next three calls close the table, the m-table div and
            // body-layout__body-main.
            builder.CloseElement();

            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// Writes one text cell using sequence, sequence + 1 and sequence + 2. AddContent stores
        /// the string as text, so names and remarks are not parsed as markup.
        /// </summary>
        private static void AddCell(RenderTreeBuilder builder, int sequence, string text)
        {
            builder.OpenElement(sequence, "td");
            builder.AddAttribute(sequence + 1, CssScope);
            builder.AddContent(sequence + 2, text);
            builder.CloseElement();
        }
    }
}
