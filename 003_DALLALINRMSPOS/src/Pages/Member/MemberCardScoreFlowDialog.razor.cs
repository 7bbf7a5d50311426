/*
 * Shows the points change history of one member card in a dialog, with the card's summary, date
 * and change-type filters, and a paged table. On start it builds the change-type options from
 * BusinessType, loads page one, then fetches the card details. The page is built by hand on a
 * RenderTreeBuilder, split into header, search bar and table builders that each open their own
 * region. The request object holds the shared filter and paging state, which searching, paging,
 * reset and rendering all use. The picker's DateRange is copied into request only when a search
 * runs.
 */
#nullable disable

using System.Linq.Expressions;
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.BusinessLogicCommon.Models;
using DALLALIN.RMS.Business;
using DALLALIN.RMS.Business.Apis;
using DALLALIN.RMS.Common;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Models.ParamModel.Member;
using DALLALIN.RMS.Models.ResponseModel.Member;
using DALLALIN.RMS.Models.ViewModels;
using DALLALIN.RMS.POS.Components;
using DALLALIN.RMS.POS.Components.Cores;
using DALLALIN.RMS.POS.Pages.Components;
using DateTimeRange = BootstrapBlazor.Components.DateTimeRange;

namespace DALLALIN.RMS.POS.Pages.Member;
public class MemberCardScoreFlowDialog : BaseDialog<bool>
{
	/// <summary>
	/// Added as a bare attribute name to every element this class opens and written into every
	/// markup string, so styles scoped to that attribute also match hand-built markup.
	/// </summary>
	private const string ScopeId = "b-xfmn2egbqd";

	/// <summary>
	/// 卡包Id
	/// </summary>
	[Parameter]
	public long CardId { get; set; }

	/// <summary>
	/// Two-way bound to the date picker; editing it alone does not filter anything until OnSearch
	/// copies it into request.
	/// </summary>
	DateTimeRangeValue DateRange = new();

	List<SelectedItem> BusinessTypeList { get; set; } = new();

	/// <summary>
	/// Replaced in OnInitializedAsync; this initializer only keeps it non-null before then.
	/// </summary>
	QueryAccountFlowPageListParamModel request { get; set; } = new();

	/// <summary>
	/// Read once when the instance is created and passed as the picker's MaxValue, so dates after
	/// it cannot be chosen.
	/// </summary>
	DateTime MaxDate = DataCache.Instance.CurrentBusinessDate;

	/// <summary>
	/// Null until the card lookup finishes; rendering guards it with ?. and ?? 0m.
	/// </summary>
	CardDetailVModel CardInfo { get; set; }

	/// <summary>
	/// Null before the first search; null or empty renders the empty placeholder instead of the
	/// table.
	/// </summary>
	public List<MemberCardScoreFlowResponse> FlowList { get; set; }

	int TotalCount;

	/// <summary>
	/// 当前页面总页数
	/// </summary>
	int TotalPageNum => (int)Math.Ceiling(TotalCount * 1.0 / request.PageSize);

	protected override async Task OnInitializedAsync()
	{
		// Page size is fixed at 10, and CardId is copied into the query only here.
		request = new QueryAccountFlowPageListParamModel
		{
			PageSize = 10,
			CardId = CardId
		};

		//初始化交易类型
		foreach (BusinessType item in Enum.GetValues(typeof(BusinessType)))
		{
			// Enum.GetHashCode returns the underlying value for an int-based enum, so this keeps
			// members valued 400 to 499.
			if (item.GetHashCode() >= 400 &&
				item.GetHashCode() < 500)
			{
				BusinessTypeList.Add(new SelectedItem
				{
					Text = item.GetDescription(), 
					Value = item.ToString()
				});
			}
		}
		// Inserted after the loop so the catch-all option is always first in the list.
		BusinessTypeList.Insert(0, new SelectedItem { Text = BusinessType.AllMethod.GetDescription(), Value = BusinessType.AllMethod.ToString() });

		// The first page is loaded before the card details; the two calls run one after the other,
		// each in its own loading wrapper.
		await OnPageClick(1);
		await InvokeInLoading(async () =>
		{
			CardInfo = await new MemberApi().GetMemberCardById(CardId);
			return true;
		});
		await base.OnInitializedAsync();
	}

	/// <summary>
	/// 返回上一页
	/// </summary>
	async Task GoBack()
	{
		// Closes the dialog with true as the BaseDialog<bool> result.
		await Close(true);
	}

	async Task OnPageClick(int pageIndex)
	{
		// Set before OnSearch because OnSearch sends request as it stands.
		request.PageNum = pageIndex;
		await OnSearch();
	}

	async Task OnSearch()
	{
		await InvokeInLoading(async () =>
		{
			request.BeginTime = DateRange.Start;
			// The end date passes through ToDateMaxString and back to a DateTime before it is
			// sent, while the start is sent unchanged.
			request.EndTime = DateRange.End.ToDateMaxString().ToDateTime();

			var resData = await new MemberApi().GetScoreFlowPageList(request);
			FlowList = resData.Items;
			// The total feeds TotalPageNum, and with PageNum it also sets the row numbers.
			TotalCount = resData.TotalCount;
			// Asks for a re-render so the new rows and page count show.
			StateHasChanged();

			return true;
		});
	}

	Task OnReset()
	{
		// A fresh range clears the picker on the next render.
		DateRange = new DateTimeRangeValue();
		request.PageNum = 1;
		request.BusinessType = BusinessType.AllMethod;
		// Only the filter state is reset; no search is run, so the table keeps its rows until
		// Query is clicked.
		return Task.CompletedTask;
	}

	protected override void BuildRenderTree(RenderTreeBuilder builder)
	{
		// Sequence numbers are fixed literals; OpenScopedElement uses three (n, n+1, n+2), which
		// is why the next number used here is 3.
		OpenScopedElement(builder, 0, "section", "page");
		builder.AddAttribute(3, "data-flag", "MemberCardScoreFlowDialog");

		// A region gives each sub-builder its own sequence space, so their numbers can start at 0
		// without clashing with this method's.
		builder.OpenRegion(4);
		BuildHeader(builder);
		builder.CloseRegion();

		OpenScopedElement(builder, 5, "main", "page__main");
		OpenScopedElement(builder, 8, "section", "m-table-layout");

		builder.OpenRegion(11);
		BuildSearchBar(builder);
		builder.CloseRegion();

		builder.OpenRegion(12);
		BuildTableSection(builder);
		builder.CloseRegion();

		builder.CloseElement();
		builder.CloseElement();
		// Closes, in order, the table-layout section, main and the outer page section.
		builder.CloseElement();
	}

	/// <summary>
	/// 顶部导航栏及会员卡信息
	/// </summary>
	void BuildHeader(RenderTreeBuilder builder)
	{
		OpenScopedElement(builder, 0, "header", "page__header");
		OpenScopedElement(builder, 3, "nav", "m-navbar");
		OpenScopedElement(builder, 6, "div", "m-navbar__left");

		OpenScopedElement(builder, 9, "div", "m-navbar__menu");
		builder.AddAttribute(12, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, GoBack));
		// Raw markup does not pass through OpenScopedElement, so the scope attribute is written
		// inline.
		builder.AddMarkupContent(13, $"<i class=\"iconfont icon-back\" {ScopeId}></i>\r\n<span {ScopeId}>返回</span>");
		builder.CloseElement();

		builder.AddMarkupContent(14, $"<div class=\"m-navbar__title\" {ScopeId}>积分</div>");

		OpenScopedElement(builder, 15, "div", "b-member-navbar-cardinfo");
		OpenScopedElement(builder, 18, "div", "b-member-navbar-cardinfo__control");
		OpenScopedElement(builder, 21, "div", "b-member-navbar-cardinfo__main");

		OpenScopedElement(builder, 24, "div", "b-member-navbar-cardinfo__name");
		builder.AddContent(27, CardInfo?.MemberName);
		builder.CloseElement();

		OpenScopedElement(builder, 28, "div", "b-member-navbar-cardinfo__phone");
		// The parentheses are written even when Mobile is null, giving "()" before the card loads.
		builder.AddContent(31, "(");
		builder.AddContent(32, CardInfo?.Mobile);
		builder.AddContent(33, ")");
		builder.CloseElement();

		builder.CloseElement();

		OpenScopedElement(builder, 34, "div", "b-member-navbar-cardinfo__no");
		builder.AddContent(37, "卡号: ");
		builder.AddContent(38, CardInfo?.CardFaceNo);
		builder.CloseElement();

		builder.CloseElement();

		OpenScopedElement(builder, 39, "div", "b-member-navbar-cardinfo__other");
		OpenScopedElement(builder, 42, "span", "b-member-tag b-member-tag-color b-member-tag-color--type1");
		builder.AddContent(45, CardInfo?.LevelName);
		builder.CloseElement();
		builder.CloseElement();

		builder.CloseElement();
		builder.CloseElement();

		OpenScopedElement(builder, 46, "div", "m-navbar__right");
		builder.OpenComponent<TopBarCommonComp>(49);
		builder.CloseComponent();
		builder.CloseElement();

		builder.CloseElement();
		builder.CloseElement();
	}

	/// <summary>
	/// 积分统计及查询条件
	/// </summary>
	void BuildSearchBar(RenderTreeBuilder builder)
	{
		OpenScopedElement(builder, 0, "section", "m-table-layout__search-bar");

		OpenScopedElement(builder, 3, "div", "points-stats");
		builder.OpenRegion(6);
		// Each stat shows 0 until CardInfo is loaded.
		BuildStatItem(builder, "累计积分", "points-stats__value", CardInfo?.TotalScore ?? 0m);
		builder.CloseRegion();
		builder.OpenRegion(7);
		BuildStatItem(builder, "累计消耗", "points-stats__value", CardInfo?.SummaryUsedScoreAmount ?? 0m);
		builder.CloseRegion();
		builder.OpenRegion(8);
		BuildStatItem(builder, "可用积分", "points-stats__value points-stats__value--color-hignlight", CardInfo?.Score ?? 0m);
		builder.CloseRegion();
		builder.CloseElement();

		OpenScopedElement(builder, 9, "div", "m-search-bar");

		OpenScopedElement(builder, 12, "div", "m-search-bar__item");
		builder.AddMarkupContent(15, $"<div class=\"m-search-bar__label\" {ScopeId}>变动日期</div>");
		OpenScopedElement(builder, 16, "div", "m-search-bar__control");
		builder.OpenComponent<DateTimeRange>(19);
		builder.AddComponentParameter(20, "Class", "m-search-bar__bs-datetime-range");
		builder.AddComponentParameter(21, "ShowSidebar", true);
		builder.AddComponentParameter(22, "AutoCloseClickSideBar", true);
		builder.AddComponentParameter(23, "ViewMode", DatePickerViewMode.Date);
		builder.AddComponentParameter(24, "DateFormat", "yyyy-MM-dd");
		builder.AddComponentParameter(25, "MaxValue", MaxDate);
		builder.AddComponentParameter(26, "RenderMode", DateTimeRangeRenderMode.Double);
		builder.AddComponentParameter(27, "ShowClearButton", false);
		builder.AddComponentParameter(28, "Value", DateRange);
		// Value, ValueChanged and ValueExpression together form a two-way binding to DateRange.
		builder.AddComponentParameter(29, "ValueChanged", EventCallback.Factory.Create<DateTimeRangeValue>(this, value => DateRange = value));
		builder.AddComponentParameter(30, "ValueExpression", (Expression<Func<DateTimeRangeValue>>)(() => DateRange));
		builder.CloseComponent();
		builder.CloseElement();
		builder.CloseElement();

		OpenScopedElement(builder, 31, "div", "m-search-bar__item");
		builder.AddMarkupContent(34, $"<div class=\"m-search-bar__label\" {ScopeId}>变动类型</div>");
		OpenScopedElement(builder, 35, "div", "m-search-bar__control");
		builder.OpenComponent<Select<BusinessType>>(38);
		builder.AddComponentParameter(39, "Class", "m-search-bar__bs-select");
		builder.AddComponentParameter(40, "Items", BusinessTypeList);
		builder.AddComponentParameter(41, "Value", request.BusinessType);
		// Writes the chosen type straight into request; as with the date range, it takes effect
		// only on the next search.
		builder.AddComponentParameter(42, "ValueChanged", EventCallback.Factory.Create<BusinessType>(this, value => request.BusinessType = value));
		builder.AddComponentParameter(43, "ValueExpression", (Expression<Func<BusinessType>>)(() => request.BusinessType));
		builder.CloseComponent();
		builder.CloseElement();
		builder.CloseElement();

		OpenScopedElement(builder, 44, "div", "m-search-bar__item");
		OpenScopedElement(builder, 47, "div", "m-search-bar__btns");

		OpenScopedElement(builder, 50, "button", "m-search-bar__btn m-search-bar__btn--submit");
		// Query always restarts from page 1 so new filters never land on a page past the end.
		builder.AddAttribute(53, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnPageClick(1)));
		builder.AddContent(54, "查询");
		builder.CloseElement();

		OpenScopedElement(builder, 55, "button", "m-search-bar__btn m-search-bar__btn--reset");
		builder.AddAttribute(58, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnReset));
		builder.AddContent(59, "重置");
		builder.CloseElement();

		builder.CloseElement();
		builder.CloseElement();

		builder.CloseElement();
		builder.CloseElement();
	}

	/// <summary>
	/// 积分统计项
	/// </summary>
	static void BuildStatItem(RenderTreeBuilder builder, string label, string valueClass, decimal value)
	{
		OpenScopedElement(builder, 0, "div", "points-stats__item");
		builder.AddMarkupContent(3, $"<div class=\"points-stats__label\" {ScopeId}>{label}</div>");
		OpenScopedElement(builder, 4, "div", valueClass);
		builder.AddContent(7, value);
		builder.CloseElement();
		builder.CloseElement();
	}

	/// <summary>
	/// 积分流水表格及分页
	/// </summary>
	void BuildTableSection(RenderTreeBuilder builder)
	{
		OpenScopedElement(builder, 0, "section", "m-table-layout__table-section");

		// With no rows, the table and pagination are both replaced by the placeholder at sequence
		// 41.
		if (FlowList != null && FlowList.Count > 0)
		{
			OpenScopedElement(builder, 3, "div", "m-table m-table--layout-fixed m-table-layout__table score-table j-mouse-x-scroll j-mouse-y-scroll");
			builder.OpenElement(6, "table");
			builder.AddAttribute(7, ScopeId);
			builder.AddMarkupContent(8,
				$"<thead {ScopeId}><tr {ScopeId}>" +
				$"<th {ScopeId}>行号</th>" +
				$"<th {ScopeId}>类型</th>" +
				$"<th {ScopeId}>变动时间</th>" +
				$"<th {ScopeId}>变化积分</th>" +
				$"<th {ScopeId}>变动后可用积分</th>" +
				$"<th {ScopeId}>变动原因</th>" +
				$"<th {ScopeId}>经手人</th>" +
				"</tr></thead>");
			builder.OpenElement(9, "tbody");
			builder.AddAttribute(10, ScopeId);

			// Continues numbering across pages: on page 3 at 10 per page it starts at 20, so the
			// first row shows 21.
			int rowNumber = (request.PageNum - 1) * request.PageSize;
			foreach (var flow in FlowList)
			{
				// Every row reuses sequences 11 to 34; with no keys set, rows are matched to their
				// previous render by position.
				builder.OpenElement(11, "tr");
				builder.AddAttribute(12, ScopeId);

				builder.OpenElement(13, "td");
				builder.AddAttribute(14, ScopeId);
				builder.AddContent(15, ++rowNumber);
				builder.CloseElement();

				builder.OpenElement(16, "td");
				builder.AddAttribute(17, ScopeId);
				builder.AddContent(18, flow.BusinessTypeStr);
				builder.CloseElement();

				builder.OpenElement(19, "td");
				builder.AddAttribute(20, ScopeId);
				builder.AddContent(21, flow.CreatedOn.ToDateHHmmssString());
				builder.CloseElement();

				builder.OpenElement(22, "td");
				builder.AddAttribute(23, ScopeId);
				// An IsAdd of 1 gets no sign and any other value gets "-", so IsAdd 0 with
				// ChangeScore 5 shows "-5".
				builder.AddContent(24, flow.IsAdd == 1 ? "" : "-");
				builder.AddContent(25, flow.ChangeScore);
				builder.CloseElement();

				builder.OpenElement(26, "td");
				builder.AddAttribute(27, ScopeId);
				builder.AddContent(28, flow.AfterScore);
				builder.CloseElement();

				builder.OpenElement(29, "td");
				builder.AddAttribute(30, ScopeId);
				builder.AddContent(31, flow.Remark);
				builder.CloseElement();

				builder.OpenElement(32, "td");
				builder.AddAttribute(33, ScopeId);
				builder.AddContent(34, flow.CreatedName);
				builder.CloseElement();

				builder.CloseElement();
			}

			// Closes tbody, table and the table wrapper div, in that order.
			builder.CloseElement();
			builder.CloseElement();
			builder.CloseElement();

			// Rendered only when there are rows; choosing a page goes through OnPageClick, which
			// sets PageNum and searches again.
			builder.OpenComponent<DallalinPagination>(35);
			builder.AddComponentParameter(36, "ClassName", "m-table-layout__pagination-2");
			builder.AddComponentParameter(37, "PageCount", TotalPageNum);
			builder.AddComponentParameter(38, "CurrentPage", request.PageNum);
			builder.AddComponentParameter(39, "OnGotoPage", EventCallback.Factory.Create<int>(this, OnPageClick));
			builder.AddComponentParameter(40, "ShowPageInfo", true);
			builder.CloseComponent();
		}
		else
		{
			builder.AddMarkupContent(41, $"<div class=\"m-empty\" {ScopeId}><span class=\"m-empty__text\" {ScopeId}>暂无数据</span></div>");
		}

		builder.CloseElement();
	}

	/// <summary>
	/// 打开带样式作用域的元素（占用三个序号）
	/// </summary>
	static void OpenScopedElement(RenderTreeBuilder builder, int sequence, string elementName, string cssClass)
	{
		// Takes sequence, sequence+1 and sequence+2, so a caller's next number must be at least
		// three higher; the caller still has to close the element.
		builder.OpenElement(sequence, elementName);
		builder.AddAttribute(sequence + 1, "class", cssClass);
		builder.AddAttribute(sequence + 2, ScopeId);
	}
}
