/*
 * Shows the invoice records of one stored-value card in a dialog page, where the user can filter
 * them, issue a new invoice for a recharge, and reverse (冲红) an existing invoice. During component
 * initialisation, InitializedData builds the query and invoice-request models from the parameters,
 * then OnSearch fills InvoiceList and Card, and when IsAutoInvoice is set the open-invoice dialog
 * follows at once. The query model, the invoice request, the date range and Card are state shared
 * by every handler: the search bar writes into the query model, and both child dialogs end, on
 * success, with OnRest followed by OnSearch to reload. The markup is built by hand on a
 * RenderTreeBuilder and split over three helpers, each owning its own band of sequence numbers.
 */
namespace DALLALIN.RMS.POS.Pages.Member.Recharge;

using BootstrapBlazor.Components;
using Business.Apis;
using BusinessLogicCommon.Models;
using DALLALIN.RMS.POS.Components;
using DALLALIN.RMS.POS.Components.Cores;
using DALLALIN.RMS.POS.Pages.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Models.Enums.Invoice;
using Models.ViewModels.Invoice;
using Order;
using System.Collections.Generic;
using System.Linq.Expressions;
using DateTimeRange = BootstrapBlazor.Components.DateTimeRange;
using DALLALIN.RMS.Common.Extends;

/// <summary>
/// Dialog with a bool result; the only close path in this class is the back link, which returns
/// true.
/// </summary>
public class MemberRechargeInvoiceRecordDialog : BaseDialog<bool>
{
    /// <summary>
    /// Scope attribute put on each element so the component's scoped style rules match; the raw
    /// markup strings below spell out the same value literally, so a change here means editing
    /// those strings too.
    /// </summary>
    private const string ScopeId = "b-0f01fx9df9";

    /// <summary>
    /// When true, the open-invoice dialog is shown straight after the first load, using
    /// InvoiceAmount as its amount.
    /// </summary>
    [Parameter]
    public bool IsAutoInvoice { get; set; }

    /// <summary>
    /// Card whose invoice records are listed; OnRest puts it back into the query, so the list stays
    /// limited to this card.
    /// </summary>
    [Parameter]
    public long CardId { get; set; }
    
    /// <summary>
    /// Amount used only for the automatically opened invoice; every later invoice takes the card's
    /// InvoiceQuota instead.
    /// </summary>
    [Parameter]
    public decimal InvoiceAmount { get; set; }
    
    /// <summary>
    /// Staff id written into the first invoice request; OnRest replaces it with the signed-in
    /// user's staff id.
    /// </summary>
    [Parameter]
    public long StaffId { get; set; }
    
    /// <summary>
    /// Recharge order the first invoice request refers to; OrderNo also pre-fills the order-number
    /// filter, and OnRest clears both from the invoice request.
    /// </summary>
    [Parameter]
    public long OrderId { get; set; }
    
    [Parameter]
    public string OrderNo { get; set; }

    /// <summary>
    /// Marks that the next OnOpenInvoice call is the automatic one: InitializedData sets it from
    /// IsAutoInvoice and the first OnOpenInvoice clears it, so it acts once.
    /// </summary>
    private bool _isLoading = false;
    
    /// <summary>
    /// 申请日期
    /// </summary>
    private DateTimeRangeValue dateTimeRange = new DateTimeRangeValue();

    /// <summary>
    /// 查询参数
    /// </summary>
    private GetOpenInvoiceRecordRequestVModel _queryParam { get; set; }
    
    /// <summary>
    /// 开票参数
    /// </summary>
    private ApplyInvoiceRequestVModel _invoiceParam { get; set; }

    /// <summary>
    /// 数据列表
    /// </summary>
    private List<GetOpenInvoiceRecordResultVModel> InvoiceList { get; set; } = null;

    /// <summary>
    /// 会员储值卡信息
    /// </summary>
    private CardDetailVModel? Card { get; set; }

    /// <summary>
    /// 开票状态
    /// </summary>
    private List<SelectedItem> _invoiceStatusItems { get; set; } = new List<SelectedItem>();

    /// <summary>
    /// The order is needed: both models must exist before OnSearch writes the dates into the query,
    /// and the auto-opened dialog comes only after the list and card have loaded.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        await base.OnInitializedAsync();

        await InitializedData();
        await OnSearch();

        if (IsAutoInvoice)
        {
            await OnOpenInvoice();
        }
    }

    /// <summary>
    /// Builds the query and the invoice request from the parameters; the order type is fixed to a
    /// stored-value recharge and WithOutCradInvoiceAmount starts at 0.
    /// </summary>
    private async Task InitializedData()
    {
        _queryParam = new GetOpenInvoiceRecordRequestVModel
        {                      
            CardId = CardId,
            OrderNo = OrderNo
        };

        _invoiceParam = new ApplyInvoiceRequestVModel
        {
            OrderType = InvoiceOrderType.StoreValueCardRecharge,
            OrderId = OrderId,
            OrderSerial = OrderNo,
            CardId = CardId,
            InvoiceAmount = InvoiceAmount,
            WithOutCradInvoiceAmount = 0,
            StaffId = StaffId             
        };

        _isLoading = IsAutoInvoice;
    }

    /// <summary>
    /// 查询事件
    /// </summary>
    /// <returns></returns>
    private async Task OnSearch()
    {
        // The local function is passed to the base class's loading helper together with the
        // message, so both requests run under that one call.
        async Task action()
        {
            var api = new InvoiceApi();

            // Only the date part is kept, so the range begins at midnight of the start day.
            _queryParam.BeginTime = dateTimeRange.Start.Date;
            // The end falls back to today when the range has no end (DateTime.MinValue), then
            // moves to the last second of that day: an end day D becomes D 00:00:00 plus one day
            // minus one second, i.e. D 23:59:59, so records from the whole end day are included.
            _queryParam.EndTime = (dateTimeRange.End == DateTime.MinValue ? DateTime.Today : dateTimeRange.End).Date.AddDays(1).AddSeconds(-1);
            InvoiceList = await api.GetOpenInvoiceRecord(_queryParam);

            // Card is fetched again on each search, so the header and the displayed quota reflect
            // invoices just issued or reversed.
            var memberApi = new MemberApi();
            Card = await memberApi.GetMemberCardById(CardId);            
        }

        await InvokeInLoadingWithLoadingTimer(action, "加载中，请稍候...");
    }

    /// <summary>
    /// 重置事件
    /// </summary>
    /// <returns></returns>
    private async Task OnRest()
    {
        // Clears the filters but not the date range, and does not reload the list; the Reset
        // button leaves the table as it is until 查询 is pressed, while the dialog handlers follow
        // this call with OnSearch.
        _queryParam.OrderNo = "";
        _queryParam.InvoiceStatus = InvoiceStatus.All;
        _queryParam.OrderId = 0;
        _queryParam.CardId = CardId;
        _queryParam.OrderType = InvoiceOrderType.All;
        // Detaches the invoice request from the original order, so once an invoice has succeeded,
        // later requests carry OrderId 0, an empty OrderSerial and the current user's staff id.
        _invoiceParam.OrderId = 0;
        _invoiceParam.OrderSerial = "";
        _invoiceParam.StaffId = DALLALIN.RMS.Business.Infrastructure.ServiceContext.Current.User.StaffId;
    }

    /// <summary>
    /// 开发票
    /// </summary>
    /// <returns></returns>
    private async Task OnOpenInvoice()
    {
        // The child dialog receives the invoice request under the name InvoiceParam.
        var option = new DialogCompOption
        {
            Title = "开发票",
            ComponentParamters = new Dictionary<string, object>
            {                  
                { "InvoiceParam", _invoiceParam }
            }
        };

        // The automatic invoice uses the passed InvoiceAmount; any other uses the card's
        // InvoiceQuota, or 0 while Card is null. Clearing the flag right after makes the passed
        // amount apply once only.
        _invoiceParam.InvoiceAmount = _isLoading ? InvoiceAmount : (Card?.InvoiceQuota ?? 0);
        _isLoading = false;

        var result = await AlertDialog.ShowDialog<OpenInvoiceDialog, ApplyInvoiceResultVModel>(option);
        // A null result means no invoice was issued, and nothing is reloaded.
        if (result != null)
        {
            await AlertDialog.ShowInfoMessage("操作成功");
            await OnRest();
            await OnSearch();
        }
    }

    /// <summary>
    /// Closes the dialog with true as its result.
    /// </summary>
    private async Task GoBack()
    {
        await Close(true);
    }

    /// <summary>
    /// 发票冲红
    /// </summary>
    /// <param name="item"></param>
    /// <returns></returns>
    private async Task OnInvoiceFlushRed(GetOpenInvoiceRecordResultVModel item)
    {
        // The reversal dialog gets the record's invoice type and a one-element list holding its
        // record id; the order type is fixed to stored-value recharge.
        var option = new DialogCompOption
        {
            Title = "发票冲红",
            ComponentParamters = new Dictionary<string, object>
            {
                { "OrderType", InvoiceOrderType.StoreValueCardRecharge},
                { "InvoiceType", item.InvoiceType},
                { "InvoiceRecordIds", new List<long>() { item.InvoiceRecordId } }
            }
        };

        var result = await AlertDialog.ShowDialog<InvoiceFlushRedDialog, BootstrapBlazor.Components.DialogResult>(option);
        // Only a Yes result (the dialog's 确认) is treated as a completed reversal; any other result
        // leaves the page unchanged.
        if (result == BootstrapBlazor.Components.DialogResult.Yes)
        {
            await AlertDialog.ShowInfoMessage("操作成功");
            await OnRest();
            await OnSearch();
        }
    }

    /// <summary>
    /// Sequence numbers must stay fixed per source position and unique in the tree: this method
    /// uses 0–2, 60–66 and 163, the header 3–59, the search section 67–162 and the table 164–232,
    /// so new markup needs numbers that keep this order.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "section");
        builder.AddAttribute(1, "class", "page");
        builder.AddAttribute(2, ScopeId);
        BuildHeader(builder);
        builder.AddMarkupContent(60, " ");
        builder.OpenElement(61, "main");
        builder.AddAttribute(62, "class", "page__main");
        builder.AddAttribute(63, ScopeId);
        builder.OpenElement(64, "section");
        builder.AddAttribute(65, "class", "m-table-layout");
        builder.AddAttribute(66, ScopeId);
        BuildSearchSection(builder);
        builder.AddMarkupContent(163, " ");
        BuildTableSection(builder);
        // Closes the inner section, then main, then the outer section.
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
    }

    /// <summary>
    /// 顶部导航及会员卡信息
    /// </summary>
    private void BuildHeader(RenderTreeBuilder builder)
    {
        // Each value in this header reads Card through a null-conditional, so before the first
        // search finishes the name, card number and level render empty and the phone cell shows
        // only "()".
        builder.OpenElement(3, "header");
        builder.AddAttribute(4, "class", "page__header");
        builder.AddAttribute(5, "data-flag", "MemberRechargeInvoiceRecordDialog");
        builder.AddAttribute(6, ScopeId);
        builder.OpenElement(7, "nav");
        builder.AddAttribute(8, "class", "m-navbar");
        builder.AddAttribute(9, ScopeId);

        builder.OpenElement(10, "div");
        builder.AddAttribute(11, "class", "m-navbar__left");
        builder.AddAttribute(12, ScopeId);

        builder.OpenElement(13, "div");
        builder.AddAttribute(14, "class", "m-navbar__menu");
        // The back link calls GoBack, which closes this dialog.
        builder.AddAttribute(15, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, GoBack));
        builder.AddAttribute(16, ScopeId);
        builder.AddMarkupContent(17, "<i class=\"iconfont icon-back\" b-0f01fx9df9></i> ");
        builder.AddMarkupContent(18, "<span b-0f01fx9df9>返回</span>");
        builder.CloseElement();

        builder.AddMarkupContent(19, " ");
        builder.AddMarkupContent(20, "<div class=\"m-navbar__title\" b-0f01fx9df9> 开票记录 </div> ");

        builder.OpenElement(21, "div");
        builder.AddAttribute(22, "class", "b-member-navbar-cardinfo");
        builder.AddAttribute(23, ScopeId);

        builder.OpenElement(24, "div");
        builder.AddAttribute(25, "class", "b-member-navbar-cardinfo__control");
        builder.AddAttribute(26, ScopeId);

        builder.OpenElement(27, "div");
        builder.AddAttribute(28, "class", "b-member-navbar-cardinfo__main");
        builder.AddAttribute(29, ScopeId);

        builder.OpenElement(30, "div");
        builder.AddAttribute(31, "class", "b-member-navbar-cardinfo__name");
        builder.AddAttribute(32, ScopeId);
        builder.AddContent(33, Card?.MemberName);
        builder.CloseElement();

        builder.AddMarkupContent(34, " ");

        builder.OpenElement(35, "div");
        builder.AddAttribute(36, "class", "b-member-navbar-cardinfo__phone");
        builder.AddAttribute(37, ScopeId);
        builder.AddContent(38, "(");
        builder.AddContent(39, Card?.Mobile);
        builder.AddContent(40, ")");
        builder.CloseElement();

        builder.CloseElement();

        builder.AddMarkupContent(41, " ");

        builder.OpenElement(42, "div");
        builder.AddAttribute(43, "class", "b-member-navbar-cardinfo__no");
        builder.AddAttribute(44, ScopeId);
        builder.AddMarkupContent(45, " 卡号: ");
        builder.AddContent(46, Card?.CardFaceNo);
        builder.CloseElement();

        builder.CloseElement();

        builder.AddMarkupContent(47, " ");

        builder.OpenElement(48, "div");
        builder.AddAttribute(49, "class", "b-member-navbar-cardinfo__other");
        builder.AddAttribute(50, ScopeId);
        builder.OpenElement(51, "span");
        builder.AddAttribute(52, "class", "b-member-tag b-member-tag-color b-member-tag-color--type1");
        builder.AddAttribute(53, ScopeId);
        builder.AddContent(54, Card?.LevelName);
        builder.CloseElement();
        builder.CloseElement();

        builder.CloseElement();
        builder.CloseElement();

        builder.AddMarkupContent(55, " ");

        builder.OpenElement(56, "div");
        builder.AddAttribute(57, "class", "m-navbar__right");
        builder.AddAttribute(58, ScopeId);
        // Shared top-bar component, opened without parameters.
        builder.OpenComponent<TopBarCommonComp>(59);
        builder.CloseComponent();
        builder.CloseElement();

        builder.CloseElement();
        builder.CloseElement();
    }

    /// <summary>
    /// 开票按钮及查询条件
    /// </summary>
    private void BuildSearchSection(RenderTreeBuilder builder)
    {
        // Search bar: the open-invoice button with the card's quota, followed by the filters.
        builder.OpenElement(67, "section");
        builder.AddAttribute(68, "class", "m-table-layout__search-bar");
        builder.AddAttribute(69, ScopeId);

        builder.OpenElement(70, "div");
        builder.AddAttribute(71, "class", "open-invoice");
        builder.AddAttribute(72, ScopeId);

        builder.OpenElement(73, "button");
        builder.AddAttribute(74, "class", "open-invoice__btn");
        // Opens the invoice dialog at any time; unlike the automatic call, the amount then comes
        // from the card's InvoiceQuota.
        builder.AddAttribute(75, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnOpenInvoice));
        builder.AddAttribute(76, ScopeId);
        builder.AddMarkupContent(77, "开发票");
        builder.CloseElement();

        builder.AddMarkupContent(78, " ");

        builder.OpenElement(79, "div");
        builder.AddAttribute(80, ScopeId);
        builder.OpenElement(81, "div");
        builder.AddAttribute(82, "class", "amount");
        builder.AddAttribute(83, ScopeId);
        builder.OpenElement(84, "span");
        builder.AddAttribute(85, "class", "amount__value b-cn-money");
        builder.AddAttribute(86, ScopeId);
        // Renders nothing until Card has loaded.
        builder.AddContent(87, Card?.InvoiceQuota);
        builder.CloseElement();
        builder.AddMarkupContent(88, " ");
        builder.AddMarkupContent(89, "<span class=\"amount__label\" b-0f01fx9df9>可开票金额额度</span>");
        builder.CloseElement();
        builder.AddMarkupContent(90, " ");
        builder.AddMarkupContent(91, "<div class=\"tip\" b-0f01fx9df9>注：余额调整不计入可开票金额额度</div>");
        builder.CloseElement();

        builder.CloseElement();

        builder.AddMarkupContent(92, " ");

        builder.OpenElement(93, "div");
        builder.AddAttribute(94, "class", "m-search-bar");
        builder.AddAttribute(95, ScopeId);

        // 申请日期
        builder.OpenElement(96, "div");
        builder.AddAttribute(97, "class", "m-search-bar__item");
        builder.AddAttribute(98, ScopeId);
        builder.AddMarkupContent(99, "<div class=\"m-search-bar__label\" b-0f01fx9df9>申请日期</div> ");
        builder.OpenElement(100, "div");
        builder.AddAttribute(101, "class", "m-search-bar__control");
        builder.AddAttribute(102, ScopeId);
        // Two-way binding written out by hand: Value supplies dateTimeRange, ValueChanged stores
        // the new range and ValueExpression names the bound member; the range only takes effect
        // when OnSearch copies it into the query.
        builder.OpenComponent<DateTimeRange>(103);
        builder.AddComponentParameter(104, "class", "m-search-bar__bs-datetime-range");
        builder.AddComponentParameter(105, "ShowSidebar", true);
        builder.AddComponentParameter(106, "AutoCloseClickSideBar", true);
        builder.AddComponentParameter(107, "ViewMode", DatePickerViewMode.Date);
        builder.AddComponentParameter(108, "DateFormat", "yyyy-MM-dd");
        builder.AddComponentParameter(109, "RenderMode", DateTimeRangeRenderMode.Double);
        builder.AddComponentParameter(110, "ShowClearButton", false);
        builder.AddComponentParameter(111, "Value", dateTimeRange);
        builder.AddComponentParameter(112, "ValueChanged",
            EventCallback.Factory.Create<DateTimeRangeValue>(this, value => dateTimeRange = value));
        builder.AddComponentParameter(113, "ValueExpression",
            (Expression<Func<DateTimeRangeValue>>)(() => dateTimeRange));
        builder.CloseComponent();
        builder.CloseElement();
        builder.CloseElement();

        builder.AddMarkupContent(114, " ");

        // 开票状态
        builder.OpenElement(115, "div");
        builder.AddAttribute(116, "class", "m-search-bar__item");
        builder.AddAttribute(117, ScopeId);
        builder.AddMarkupContent(118, "<div class=\"m-search-bar__label\" b-0f01fx9df9>开票状态</div> ");
        builder.OpenElement(119, "div");
        builder.AddAttribute(120, "class", "m-search-bar__control");
        builder.AddAttribute(121, ScopeId);
        // Binds straight to _queryParam.InvoiceStatus; OnRest sets it back to All.
        builder.OpenComponent<Select<InvoiceStatus>>(122);
        builder.AddComponentParameter(123, "Class", "m-search-bar__bs-select");
        // The list starts empty and nothing in this class fills it: with no items, the Select of an
        // enum value lists the enum's members (their descriptions) itself.
        builder.AddComponentParameter(124, "Items", (IEnumerable<SelectedItem>)_invoiceStatusItems);
        builder.AddComponentParameter(125, "Value", _queryParam.InvoiceStatus);
        builder.AddComponentParameter(126, "ValueChanged",
            EventCallback.Factory.Create<InvoiceStatus>(this, value => _queryParam.InvoiceStatus = value));
        builder.AddComponentParameter(127, "ValueExpression",
            (Expression<Func<InvoiceStatus>>)(() => _queryParam.InvoiceStatus));
        builder.CloseComponent();
        builder.CloseElement();
        builder.CloseElement();

        builder.AddMarkupContent(128, " ");

        // 充值订单号
        builder.OpenElement(129, "div");
        builder.AddAttribute(130, "class", "m-search-bar__item");
        builder.AddAttribute(131, ScopeId);
        builder.AddMarkupContent(132, "<div class=\"m-search-bar__label\" b-0f01fx9df9>充值订单号</div> ");
        builder.OpenElement(133, "div");
        builder.AddAttribute(134, "class", "m-search-bar__control");
        builder.AddAttribute(135, ScopeId);
        // Order-number filter bound to _queryParam.OrderNo, pre-filled with the OrderNo parameter
        // and emptied by OnRest.
        builder.OpenComponent<DallalinInput>(136);
        builder.AddComponentParameter(137, "Class", "m-modal-form__dallalin-input m-modal-form__dallalin-input--text-right");
        builder.AddComponentParameter(138, "InputType", DallalinInput.DallalinInputType.Text);
        builder.AddComponentParameter(139, "PlaceHolder", "请输入");
        builder.AddComponentParameter(140, "MaxLength", 50);
        builder.AddComponentParameter(141, "ShowClear", true);
        builder.AddComponentParameter(142, "UseInputEvent", true);
        builder.AddComponentParameter(143, "Value", _queryParam.OrderNo);
        builder.AddComponentParameter(144, "ValueChanged",
            EventCallback.Factory.Create<string>(this, value => _queryParam.OrderNo = value));
        builder.CloseComponent();
        builder.CloseElement();
        builder.CloseElement();

        builder.AddMarkupContent(145, " ");

        // 查询/重置
        builder.OpenElement(146, "div");
        builder.AddAttribute(147, "class", "m-search-bar__item");
        builder.AddAttribute(148, ScopeId);
        builder.OpenElement(149, "div");
        builder.AddAttribute(150, "class", "m-search-bar__btns");
        builder.AddAttribute(151, ScopeId);

        // Runs OnSearch with the current filters and date range.
        builder.OpenComponent<BootstrapBlazor.Components.Button>(152);
        builder.AddComponentParameter(153, "class", "m-search-bar__btn m-search-bar__btn--submit");
        builder.AddComponentParameter(154, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, OnSearch));
        // The button text is a child fragment; 156 and 162 are numbered within that fragment's own
        // builder.
        builder.AddAttribute(155, "ChildContent", (RenderFragment)(content => content.AddMarkupContent(156, "查询")));
        builder.CloseComponent();

        builder.AddMarkupContent(157, " ");

        builder.OpenComponent<BootstrapBlazor.Components.Button>(158);
        builder.AddComponentParameter(159, "class", "m-search-bar__btn m-search-bar__btn--reset");
        // Runs OnRest only; the list is not reloaded.
        builder.AddComponentParameter(160, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, OnRest));
        builder.AddAttribute(161, "ChildContent", (RenderFragment)(content => content.AddMarkupContent(162, "重置")));
        builder.CloseComponent();

        builder.CloseElement();
        builder.CloseElement();

        builder.CloseElement();
        builder.CloseElement();
    }

    /// <summary>
    /// 开票记录列表
    /// </summary>
    private void BuildTableSection(RenderTreeBuilder builder)
    {
        builder.OpenElement(164, "section");
        builder.AddAttribute(165, "class", "m-table-layout__table-section");
        builder.AddAttribute(166, ScopeId);

        // A null list (before the first load) and an empty list both render the 暂无数据 placeholder
        // instead of the table.
        if (InvoiceList != null && InvoiceList.Count > 0)
        {
            // Pre-incremented below, so the first row shows 1.
            var rowNo = 0;

            builder.OpenElement(167, "div");
            builder.AddAttribute(168, "class", "m-table-layout__table  m-table j-mouse-x-scroll j-mouse-y-scroll");
            builder.AddAttribute(169, ScopeId);
            builder.OpenElement(170, "table");
            builder.AddAttribute(171, ScopeId);
            // The header is fixed markup with 13 columns; their order has to match the 13 cells
            // written for each row below.
            builder.AddMarkupContent(172,
                "<thead b-0f01fx9df9><tr b-0f01fx9df9><th class=\"m-table__sticky-left\" b-0f01fx9df9>行号</th> " +
                "<th b-0f01fx9df9>发票类型</th> " +
                "<th b-0f01fx9df9>订单类型</th> " +
                "<th b-0f01fx9df9>开票金额</th> " +
                "<th b-0f01fx9df9>开票门店</th> " +
                "<th b-0f01fx9df9>发票抬头</th> " +
                "<th b-0f01fx9df9>纳税人识别号</th> " +
                "<th b-0f01fx9df9>发票号码</th> " +
                "<th b-0f01fx9df9>发票代码</th> " +
                "<th b-0f01fx9df9>开票状态</th> " +
                "<th b-0f01fx9df9>开票人</th> " +
                "<th b-0f01fx9df9>开票时间</th> " +
                "<th class=\"m-table__sticky-right\" b-0f01fx9df9>操作</th></tr></thead> ");
            builder.OpenElement(173, "tbody");
            builder.AddAttribute(174, ScopeId);

            // Every row reuses sequence numbers 175–231, since they all come from the same source
            // position.
            foreach (var item in InvoiceList)
            {
                builder.OpenElement(175, "tr");
                builder.AddAttribute(176, ScopeId);

                builder.OpenElement(177, "td");
                builder.AddAttribute(178, "class", "m-table__sticky-left");
                builder.AddAttribute(179, ScopeId);
                builder.AddContent(180, ++rowNo);
                builder.CloseElement();
                builder.AddMarkupContent(181, " ");

                builder.OpenElement(182, "td");
                builder.AddAttribute(183, ScopeId);
                builder.AddContent(184, item.InvoiceType.GetDescription());
                builder.CloseElement();
                builder.AddMarkupContent(185, " ");

                builder.OpenElement(186, "td");
                builder.AddAttribute(187, ScopeId);
                builder.AddContent(188, item.OrderType.GetDescription());
                builder.CloseElement();
                builder.AddMarkupContent(189, " ");

                builder.OpenElement(190, "td");
                builder.AddAttribute(191, ScopeId);
                builder.AddContent(192, item.InvoiceAmount);
                builder.CloseElement();
                builder.AddMarkupContent(193, " ");

                builder.OpenElement(194, "td");
                builder.AddAttribute(195, ScopeId);
                builder.AddContent(196, item.InvoiceShopName);
                builder.CloseElement();
                builder.AddMarkupContent(197, " ");

                builder.OpenElement(198, "td");
                builder.AddAttribute(199, ScopeId);
                builder.AddContent(200, item.InvoiceTitle);
                builder.CloseElement();
                builder.AddMarkupContent(201, " ");

                builder.OpenElement(202, "td");
                builder.AddAttribute(203, ScopeId);
                builder.AddContent(204, item.TaxpayerNum);
                builder.CloseElement();
                builder.AddMarkupContent(205, " ");

                builder.OpenElement(206, "td");
                builder.AddAttribute(207, ScopeId);
                builder.AddContent(208, item.InvoiceNo);
                builder.CloseElement();
                builder.AddMarkupContent(209, " ");

                builder.OpenElement(210, "td");
                builder.AddAttribute(211, ScopeId);
                builder.AddContent(212, item.InvoiceCode);
                builder.CloseElement();
                builder.AddMarkupContent(213, " ");

                builder.OpenElement(214, "td");
                builder.AddAttribute(215, ScopeId);
                builder.AddContent(216, item.InvoiceStatus.GetDescription());
                builder.CloseElement();
                builder.AddMarkupContent(217, " ");

                builder.OpenElement(218, "td");
                builder.AddAttribute(219, ScopeId);
                builder.AddContent(220, item.InvoiceStaffName);
                builder.CloseElement();
                builder.AddMarkupContent(221, " ");

                builder.OpenElement(222, "td");
                builder.AddAttribute(223, ScopeId);
                builder.AddContent(224, item.InvoiceTime.ToDateTimeStringFilterNullDate());
                builder.CloseElement();
                builder.AddMarkupContent(225, " ");

                builder.OpenElement(226, "td");
                builder.AddAttribute(227, "class", "m-table__sticky-right");
                builder.AddAttribute(228, ScopeId);
                // 冲红 button in the right-hand sticky column.
                builder.OpenComponent<BootstrapBlazor.Components.Button>(229);
                builder.AddComponentParameter(230, "Text", "冲红");
                builder.AddComponentParameter(231, "OnClick",
                    EventCallback.Factory.Create<MouseEventArgs>(this, () => OnInvoiceFlushRed(item)));
                builder.CloseComponent();
                builder.CloseElement();

                builder.CloseElement();
            }

            // Closes tbody, table and the scrolling wrapper div.
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }
        else
        {
            builder.AddMarkupContent(232, "<div class=\"m-empty\" b-0f01fx9df9><span class=\"m-empty__text\" b-0f01fx9df9>暂无数据</span></div>");
        }

        // Closes the table section in both branches.
        builder.CloseElement();
    }
}
