/*
 * Backs a Blazor order-history page for the point-of-sale screen, with a list of consumptions on
 * the left, filtered by date, order status, search text and a filter dialog, and a detail panel
 * for the selected one on the right. Every list query goes through QueryConsumptionList. It copies
 * the chosen date type and DateRange into _filterParam, fetches one page, keeps or picks
 * ConsumptionId and then loads the detail into _consumptionLogic through QueryConsumptionDetail.
 * The handlers for returns, re-settlement, invoicing, cancelling, test marking and reprinting read
 * that shared _consumptionLogic and ConsumptionId. They check status and permissions, open a
 * dialog, call a service and then re-query the list or reload the detail. A serial number in the
 * route makes the first load look up that single order instead of the paged list.
 */
using BootstrapBlazor.Components;

using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Newtonsoft.Json;
using DALLALIN.RMS.BusinessLogicCommon;
using DALLALIN.RMS.BusinessLogicCommon.BizJosnConfig;
using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.BusinessLogicCommon.Enums.Role;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.BusinessParams;
using DALLALIN.RMS.BusinessLogicCommon.POSBiz.Models;
using DALLALIN.RMS.Business;
using DALLALIN.RMS.Business.Dals;
using DALLALIN.RMS.Business.Services;
using DALLALIN.RMS.Business.Services.Print;
using DALLALIN.RMS.Common;
using DALLALIN.RMS.Common.Exceptions;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Models.Entitys;
using DALLALIN.RMS.Models.Enums.Invoice;
using DALLALIN.RMS.Models.ViewModels.Invoice;
using DALLALIN.RMS.Models.ViewModels.Order;
using DALLALIN.RMS.Models.ViewModels.Print;
using DALLALIN.RMS.POS.Components;
using DALLALIN.RMS.POS.Cores;
using DALLALIN.RMS.POS.Pages.SharePages;
using DALLALIN.RMS.POS.WinForms.Controls;
using DALLALIN.RMS.Print;

using System.Diagnostics.CodeAnalysis;
using System.Linq.Expressions;

using CommonUtil = DALLALIN.RMS.Common.CommonUtil;
using PrintService = DALLALIN.RMS.Business.Services.Print.PrintService;

namespace DALLALIN.RMS.POS.Pages.Order;
[Route("/order-shop-order/{SerialNumber}")]
public partial class ShopOrderPage
{
    #region 属性

    /// <summary>
    /// Injected by the framework; NotNull tells the nullability analyzer it is set before use.
    /// OnClipSerialNumber is its only user here.
    /// </summary>
    [Inject]
    [NotNull]
    private ClipboardService? ClipboardService { get; set; }

    /// <summary>
    /// Route value from "/order-shop-order/{SerialNumber}". When it is non-empty,
    /// OnInitializedAsync looks up that one order instead of loading the first page of the list.
    /// </summary>
    [Parameter]
    public string SerialNumber { get; set; } = string.Empty;

    /// <summary>
    /// One-shot status handoff. Any value other than -1 is copied into _orderStatus on the next
    /// initialization and then reset to -1, so only that one page load starts with it. Because it
    /// is static, every instance of the page shares it.
    /// </summary>
    internal static int InitFilterOrderStatus = -1;

    /// <summary>
    /// Rows of the current page. QueryConsumptionList and QueryConsumptionBySerialNumber replace
    /// it, and OnClickPrintLog looks up the selected row here to read its order ids.
    /// </summary>
    private List<PosConsumptionInfo> _consumptionList = new();
    /// <summary>
    /// Set to true by a route serial number lookup and flipped by OnClickTextQuery.
    /// </summary>
    private bool _isTextQueryMode;

    /// <summary>
    /// Starts true; OnSwitchMemberMobile flips it on each call.
    /// </summary>
    private bool _isMemberMobileMaskMode = true;

    #region Step1DateType

    /// <summary>
    /// Date type options built in Init. Their string Values "1" to "3" are converted to int and
    /// stored in the filter's QueryDateType on every list query.
    /// </summary>
    private List<SelectedItem> DateTypeItemList = new();

    /// <summary>
    /// Selected date type. Value "3" is business-date mode, where ranges hold whole dates. The
    /// other values use date-times whose end is usually the last second of a day.
    /// </summary>
    private SelectedItem ChooseDateType = new();

    /// <summary>
    /// Read once, when the page instance is created.
    /// </summary>
    private DateTime MaxDate = DataCache.Instance.CurrentBusinessDate;

    /// <summary>
    /// Range bound to the picker. QueryConsumptionList copies it into _filterParam before every
    /// query, so it decides the dates actually queried.
    /// </summary>
    private DateTimeRangeValue DateRange = new();

    /// <summary>
    /// DateRange是否显示时间
    /// </summary>
    private bool dateTimeRangeShowTime = false;

    #endregion

    #region Step2QueryDimension

    /// <summary>
    /// Search dimension options. The chosen Value is converted to int and passed to QueryOrders
    /// together with _queryText.
    /// </summary>
    private List<SelectedItem> _queryDimensionItemList = new();

    private SelectedItem _chooseDimension = new();

    #endregion

    #region Step3 和、手机号、订单号查询

    /// <summary>
    /// Free text for the chosen dimension; a route serial number is also stored here.
    /// </summary>
    private string _queryText = string.Empty;

    #endregion

    #region 查询筛选

    /// <summary>
    /// Filter model shared with the filter dialog and described by GetFilterMsg. Its dates and
    /// QueryDateType are overwritten from DateRange and ChooseDateType on every list query.
    /// </summary>
    private ShopOrderFilterViewModel _filterParam = new();

    #endregion

    #region 右侧详细信息

    /// <summary>
    /// Id of the consumption shown on the right. Zero or less means nothing is selected, and
    /// QueryConsumptionDetail then clears the detail.
    /// </summary>
    private long ConsumptionId;

    /// <summary>
    /// Detail model for ConsumptionId, null when nothing is selected. Most right-side handlers read
    /// it directly.
    /// </summary>
    private ConsumptionLogic? _consumptionLogic;

    #endregion

    #region 左侧列表
    /// <summary>
    /// Status tab value passed to QueryOrders. It starts at All unless InitFilterOrderStatus
    /// supplies another value.
    /// </summary>
    private int _orderStatus = (int)FilterConsumpotionOrderStatus.All;
    /// <summary>
    /// Rows per page for QueryOrders, and the divisor in TotalPage.
    /// </summary>
    private int _pageSize = 12;
    /// <summary>
    /// Total matching rows as reported by QueryOrders; TotalPage is computed from it.
    /// </summary>
    private int _totalCount = 0;
    /// <summary>
    /// One-based page number; ResetQueryPage sets it back to 1.
    /// </summary>
    private int _currentPage = 1;
    #endregion

    /// <summary>
    /// 筛选条件的描述文本
    /// </summary>
    private string GetFilterMsg()
    {
        // Collects labels in a fixed order: date range, order types, order sources, payments,
        // invoice types, deposit. They are joined with "、" at the end.
        var msgs = new List<string>();
        // 筛选-按日期
        if (_filterParam.BeginDate != _filterParam.DefaultMinDate || _filterParam.EndDate != _filterParam.DefaultMaxDate)
        {
            // The date range is described only when it differs from the filter's defaults. The
            // date type picks the label and whether the ends are printed with or without time.
            if (_filterParam.QueryDateType == QueryDateType.OpenTableTime.ToInt())
            {
                msgs.Add($"开台时间:{_filterParam.BeginDate.ToDateTimeString()}至{_filterParam.EndDate.ToDateTimeString()}");
            }
            else if (_filterParam.QueryDateType == QueryDateType.BillTime.ToInt())
            {
                msgs.Add($"结账时间:{_filterParam.BeginDate.ToDateTimeString()}至{_filterParam.EndDate.ToDateTimeString()}");
            }
            else if (_filterParam.QueryDateType == QueryDateType.BusinessTime.ToInt())
            {
                // Business dates are printed with ToDateString, matching the whole-date ranges
                // used in that mode.
                msgs.Add($"营业时间:{_filterParam.BeginDate.ToDateString()}至{_filterParam.EndDate.ToDateString()}");
            }
        }
        if (_filterParam.OrderTypeList.IsNullOrEmpty() == false)
        {
            foreach (var item in _filterParam.OrderTypeList)
            {
                // Each order type value is cast and matched; a value not listed gives an empty
                // string.
                msgs.Add((OrderPropertyType)item switch
                {
                    OrderPropertyType.Standard => "正餐",
                    OrderPropertyType.Snack => "快餐",
                    OrderPropertyType.WaiMai => "外卖",
                    _ => ""
                });
            }
        }
        if (_filterParam.OrderSourceList.IsNullOrEmpty() == false)
        {
            foreach (var item in _filterParam.OrderSourceList)
            {
                // Source labels come from the enum's description.
                msgs.Add(((OrderSourceType)item).GetDescription());
            }
        }
        if (_filterParam.PaymentList.IsNullOrEmpty() == false)
        {
            foreach (var item in _filterParam.PaymentList)
            {
                // Payment ids are looked up in the cache; an id with no match gives an empty name.
                msgs.Add(DataCache.Instance.GetPaymentTypById(item)?.PaymentPatternName ?? "");
            }
        }
        // A list that contains 0 adds no invoice labels. Otherwise a value equal to
        // InvoiceType.Electron gets the electronic label and any other value gets the paper label.
        if (!_filterParam.InvoiceTypeList.Contains(0))
        {
            foreach (var item in _filterParam.InvoiceTypeList)
            {
                msgs.Add(item == (int)InvoiceType.Electron ? "电子发票" : "纸质发票");
            }
        }
        // Compares against enum hash codes, which for an int-based enum equal its numeric value.
        // One value adds the with-deposit label, another the without-deposit label, and any other
        // value adds nothing.
        if (_filterParam.IsDepositType == IsDeposit.wDeposit.GetHashCode())
        {
            msgs.Add("有押金");
        }
        if (_filterParam.IsDepositType == IsDeposit.wuDeposit.GetHashCode())
        {
            msgs.Add("无押金");
        }
        msgs.Remove("");
        // Example: with only Standard and Snack chosen as order types and default dates, the
        // result is their two labels joined by "、".
        return string.Join("、", msgs);
    }

    /// <summary>
    /// 计算总页数
    /// </summary>
    private int TotalPage => (int)Math.Ceiling(_totalCount * 1.0 / _pageSize) is int r && r > 0 ? r : 1;

    /// <summary>
    /// 快捷方法
    /// </summary>
    private ConsumptionData ConsumptionData => _consumptionLogic == null ? new() : _consumptionLogic.Consumption;

    /// <summary>
    /// 快捷方法
    /// </summary>
    private List<OrderItemData> OrderItemList => _consumptionLogic == null ? new() : _consumptionLogic.OrderItems;

    /// <summary>
    /// 快捷方法:最终的优惠合计列表 退单折叠后的数据
    /// </summary>
    private List<ConsumptionPromoData> OrderPromoList => _consumptionLogic == null ? new() : _consumptionLogic.GetSettlePromoSummary();

    /// <summary>
    /// 快捷方法
    /// </summary>
    private List<ConsumptionPayVModel> ConsumptionPayList => _consumptionLogic == null ? new() : _consumptionLogic.Pays;

    /// <summary>
    /// Maps the detail's status to a CSS class name; statuses that are not listed give an empty
    /// class.
    /// </summary>
    private string OrderStatusClass => ConsumptionData == null ? "" : ConsumptionData.ConsumptionStatus switch
    {
        DiningOrderStatus.TakeOrder => "take",
        DiningOrderStatus.CheckBill => "bill",
        DiningOrderStatus.ClearPaid => "over",
        DiningOrderStatus.Cancel => "cancel",
        DiningOrderStatus.SnackOrdered => "snackordered",
        DiningOrderStatus.BackOrdered => "returned",
        _ => ""
    };

    /// <summary>
    /// Reprint choices for the current detail. QueryConsumptionDetail rebuilds the list, or empties
    /// it when nothing is selected. OnRePrint reads each Value as the int of a PrintTicketType.
    /// </summary>
    private List<SelectedItem> _rePrintItems = new();

    /// <summary>
    /// Snapshots of the selected consumption, loaded together with the detail in
    /// QueryConsumptionDetail.
    /// </summary>
    private List<PosConsumptionBizSnapshotInfo> _snapshots = new();

    #endregion

    #region 初始化

    /// <summary>
    /// Applies any pending InitFilterOrderStatus before the first query. It then builds the options
    /// and either looks up the route serial number or loads the first page of the list.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        if (InitFilterOrderStatus != -1)
        {
            _orderStatus = InitFilterOrderStatus;
            // Reset so that a later visit to the page starts from the default status again.
            InitFilterOrderStatus = -1;
        }
        await base.OnInitializedAsync();
        await Invoke(async () =>
        {
            // Must run before either query, because QueryConsumptionList reads ChooseDateType,
            // DateRange and _chooseDimension, which Init sets.
            Init();
            if (!String.IsNullOrEmpty(SerialNumber))
            {
                await QueryConsumptionBySerialNumber(SerialNumber);
            }
            else
            {
                await QueryConsumptionList();
            }
        });
    }

    /// <summary>
    /// Resets every filter field to its default but keeps DateRange and the chosen date type, which
    /// QueryConsumptionList writes back into the new filter.
    /// </summary>
    private async Task ClearFilterParam()
    {
        _filterParam = new ShopOrderFilterViewModel();
        await QueryConsumptionList();
    }

    private void Init()
    {
        // Values are strings; QueryConsumptionList turns the chosen one into an int with
        // StringExtend.ToInt.
        DateTypeItemList = new List<SelectedItem>()
        {
            new SelectedItem(){Text="下单时间",Value = "1"},
            new SelectedItem(){Text="结账时间",Value = "2"},
            new SelectedItem(){Text="营业日期",Value = "3"},
        };
        // Business date is the default type, which matches dateTimeRangeShowTime starting as
        // false.
        ChooseDateType = DateTypeItemList.FirstOrDefault(t => t.Value == "3")!;
        // The picker starts on the filter model's default dates.
        DateRange = new DateTimeRangeValue { Start = _filterParam.BeginDate, End = _filterParam.EndDate };

        _queryDimensionItemList = new List<SelectedItem>()
        {
            new SelectedItem(){Text="综合搜索",Value = "0"},
            new SelectedItem(){Text="订单号",Value = "1"},
            new SelectedItem(){Text="桌台号",Value = "2"},
            new SelectedItem(){Text="会员手机号",Value = "3"},
        };
        // The default dimension is the one with Value "0".
        _chooseDimension = _queryDimensionItemList.First();
    }

    /// <summary>
    /// 根据选择时间 触发事件
    /// </summary>
    /// <returns></returns>
    private async Task SelectDateTime(int type)
    {
        // type selects a preset: 0 is today, 1 is yesterday, 2 is the last seven days up to today
        // and 3 is the last fifteen days up to today. Any other value keeps the current range and
        // only re-queries page one.
        if (type == 0)
        {
            if (ChooseDateType?.Value == "3")// 营业日期
            {
                // In business-date mode both ends are whole dates; a single day has Start equal to
                // End.
                DateRange = new DateTimeRangeValue { Start = DateTime.Now.Date, End = DateTime.Now.Date };
                _filterParam.BeginDate = DateRange.Start;
                _filterParam.EndDate = DateRange.End;
            }
            else
            {
                // In time mode End is the last second of today: today at 00:00, plus one day,
                // minus one second, gives today at 23:59:59.
                DateRange = new DateTimeRangeValue { Start = DateTime.Now.Date, End = DateTime.Now.Date.AddDays(1).AddSeconds(-1) };
                _filterParam.BeginDate = DateRange.Start;
                _filterParam.EndDate = DateRange.End;
            }
        }
        else if (type == 1)
        {
            if (ChooseDateType?.Value == "3")// 营业日期
            {
                // Yesterday as a single business date.
                DateRange = new DateTimeRangeValue { Start = DateTime.Now.Date.AddDays(-1), End = DateTime.Now.Date.AddDays(-1) };
                _filterParam.BeginDate = DateRange.Start;
                _filterParam.EndDate = DateRange.End;
            }
            else
            {
                // Yesterday from 00:00:00 to 23:59:59; the end is today at 00:00 minus one second.
                DateRange = new DateTimeRangeValue { Start = DateTime.Now.Date.AddDays(-1), End = DateTime.Now.Date.AddSeconds(-1) };
                _filterParam.BeginDate = DateRange.Start;
                _filterParam.EndDate = DateRange.End;
            }
        }
        else if (type == 2)
        {
            if (ChooseDateType?.Value == "3")// 营业日期
            {
                // Start is seven days back and End is today, so the inclusive range spans eight
                // business dates.
                DateRange = new DateTimeRangeValue { Start = DateTime.Now.Date.AddDays(-7), End = DateTime.Now.Date };
                _filterParam.BeginDate = DateRange.Start;
                _filterParam.EndDate = DateRange.End;
            }
            else
            {
                // The same span in time mode, ending at 23:59:59 today.
                DateRange = new DateTimeRangeValue { Start = DateTime.Now.Date.AddDays(-7), End = DateTime.Now.Date.AddDays(1).AddSeconds(-1) };
                _filterParam.BeginDate = DateRange.Start;
                _filterParam.EndDate = DateRange.End;
            }
        }
        else if (type == 3)
        {
            if (ChooseDateType?.Value == "3")// 营业日期
            {
                // Fifteen days back to today, which is sixteen business dates inclusive.
                DateRange = new DateTimeRangeValue { Start = DateTime.Now.Date.AddDays(-15), End = DateTime.Now.Date };
                _filterParam.BeginDate = DateRange.Start;
                _filterParam.EndDate = DateRange.End;
            }
            else
            {
                // The same span in time mode, ending at 23:59:59 today.
                DateRange = new DateTimeRangeValue { Start = DateTime.Now.Date.AddDays(-15), End = DateTime.Now.Date.AddDays(1).AddSeconds(-1) };
                _filterParam.BeginDate = DateRange.Start;
                _filterParam.EndDate = DateRange.End;
            }
        }

        // Every preset goes back to page one.
        await ResetQueryPage();
    }

    /// <summary>
    /// Picker callback. In business-date mode the time parts are dropped so both ends are whole
    /// dates.
    /// </summary>
    private async Task OnDateRangeSelected((DateTime, DateTime) date)
    {
        if (ChooseDateType?.Value == "3")// 营业日期
        {
            DateRange = new DateTimeRangeValue { Start = date.Item1.Date, End = date.Item2.Date };
        }
        else
        {
            // In the other modes the picked times are kept as they are.
            DateRange = new DateTimeRangeValue { Start = date.Item1, End = date.Item2 };
        }

        // Mirrors the range into the filter; QueryConsumptionList copies DateRange again before
        // querying.
        _filterParam.BeginDate = DateRange.Start;
        _filterParam.EndDate = DateRange.End;
        await ResetQueryPage();
    }

    /// <summary>
    /// 根据查询的时间 类型（下单时间 结账时间 营业日期）进行查询相应的结果集
    /// </summary>
    /// <returns></returns>
    private async Task QueryConsumptionList()
    {
        // Keeps the filter non-null, for example when OnClickFilter has stored a null dialog
        // result.
        _filterParam ??= new ShopOrderFilterViewModel();
        // Date type and dates always come from the page controls, overriding any values the filter
        // dialog set in the model.
        _filterParam.QueryDateType = StringExtend.ToInt(ChooseDateType.Value);
        _filterParam.BeginDate = DateRange.Start;
        _filterParam.EndDate = DateRange.End;

        await InvokeInLoadingWithLoadingTimer(async () =>
        {
            (_consumptionList, _totalCount) = await new OrderBusiness().QueryOrders(_filterParam, _queryText, StringExtend.ToInt(_chooseDimension.Value), _orderStatus, _currentPage, _pageSize);

            // Selection rule: keep ConsumptionId if that row is on the new page, otherwise select
            // the first row. A null or empty page sets it to 0, which clears the detail. Example:
            // if id 55 is selected and the next page does not contain it, the first row of that
            // page becomes the selection.
            if (_consumptionList != null && _consumptionList.Count > 0)
            {
                if (ConsumptionId > 0)
                {
                    if (_consumptionList.Any(t => t.Id == ConsumptionId) == false)
                    {
                        ConsumptionId = _consumptionList.First().Id;
                    }
                }
                else
                {
                    ConsumptionId = _consumptionList.First().Id;
                }
            }
            else
            {
                ConsumptionId = 0;
            }

            // The detail is reloaded on every list query, even when the selection did not change.
            await QueryConsumptionDetail();
        });
    }


    /// <summary>
    /// 通过订单号查询
    /// </summary>
    /// <param name="serialNumber"></param>
    /// <returns></returns>
    private async Task QueryConsumptionBySerialNumber(string serialNumber)
    {
        // Also switches the page to text query mode, showing the serial number as the query text.
        _isTextQueryMode = true;
        _queryText = serialNumber; //订单号

        // Matches rows whose StatusCode is 1 and whose serial equals _queryText. The lambda reads
        // the field, so it uses whatever _queryText holds when the query runs.
        Expression<Func<PosConsumptionInfo, bool>> exp = t => t.StatusCode == 1 && t.SerialNumber == _queryText;

        await InvokeInLoadingWithLoadingTimer(async () =>
        {
            // Not paged; _totalCount keeps its previous value.
            _consumptionList = await new OrderBusiness().QueryAsync(exp);

            if (_consumptionList != null && _consumptionList.Count > 0)
            {
                // The first matching row becomes the selection.
                ConsumptionId = _consumptionList.First().Id;
            }

            await QueryConsumptionDetail();
        });
    }

    /// <summary>
    /// 查询点击项的消费单详情
    /// </summary>
    /// <returns></returns>
    private async Task QueryConsumptionDetail()
    {
        // With nothing selected, the detail and the reprint choices are dropped.
        if (ConsumptionId <= 0)
        {
            _consumptionLogic = null;
            _rePrintItems = new List<SelectedItem>();
        }
        else
        {
            // The detail is rebuilt from storage every time, so it reflects the latest saved state
            // of the consumption.
            _consumptionLogic = await ConsumptionService.CreateConsumptionLogicByConsumptionId(ConsumptionId);
            // ClearShopCart is called on the new logic before anything else reads it.
            _consumptionLogic.ClearShopCart();
            _snapshots = await new OrderBusiness().GetConsumptionSnapshots(ConsumptionId).ConfigureAwait(false);
            // Reprint options depend on the loaded logic, so they are built last.
            _rePrintItems = GetRePrintItems(_consumptionLogic);
        }
    }

    /// <summary>
    /// 选择时间点
    /// 切换了DateType，触发查询
    /// </summary>
    private Task OnDateTypeSeleced()
    {
        // Switching to business date truncates both ends to whole dates and hides the time inputs.
        if (ChooseDateType?.Value == "3")// 营业日期
        {
            dateTimeRangeShowTime = false;
            DateRange = new DateTimeRangeValue { Start = _filterParam.BeginDate.Date, End = _filterParam.EndDate.Date };
        }
        else
        {
            dateTimeRangeShowTime = true;
            // Switching to a time mode: an end exactly at midnight becomes the last second of that
            // day, so that day stays included. An end that already has a time part is kept.
            // Example: an end of 00:00:00 becomes 23:59:59 of the same day.
            if (_filterParam.EndDate.Date == _filterParam.EndDate) //时间无时分秒
            {
                _filterParam.EndDate = _filterParam.EndDate.AddDays(1).AddSeconds(-1);
            }
            DateRange = new DateTimeRangeValue { Start = _filterParam.BeginDate, End = _filterParam.EndDate };
        }

        // Writes the adjusted range back into the filter before page one is re-queried.
        _filterParam.BeginDate = DateRange.Start;
        _filterParam.EndDate = DateRange.End;

        return ResetQueryPage();
    }

    /// <summary>
    /// 重新查询第一页数据，点击搜索按钮，量纲的切换，以及右侧区域的操作（如作废，反结账）后
    /// </summary>
    private async Task ResetQueryPage()
    {
        // Resets to page one first, because new criteria may produce fewer pages than the current
        // page number.
        _currentPage = 1;
        await QueryConsumptionList();
    }

    /// <summary>
    /// 点击左侧列表项
    /// </summary>
    private async Task OnConsumptionClick(PosConsumptionInfo consumptionInfo)
    {
        // Clicking a row only reloads the detail; the list itself is not queried again.
        await InvokeInLoadingWithLoadingTimer(async () =>
        {
            ConsumptionId = consumptionInfo.Id;
            await QueryConsumptionDetail();
            // Requests a render for the detail that was just loaded.
            StateHasChanged();
        });
    }

    /// <summary>
    /// 切换文本查询模式
    /// </summary>
    private void OnClickTextQuery()
    {
        // Only clears the text; nothing is queried until OnQueryTextChange runs.
        _isTextQueryMode = !_isTextQueryMode;
        _queryText = string.Empty;
    }

    /// <summary>
    /// 切换订单状态
    /// </summary>
    private async Task OnSwitchQueryOrderStatus(int status)
    {
        // A new status tab queries from page one.
        _orderStatus = status;
        await ResetQueryPage();
    }

    /// <summary>
    /// 查询文本变化
    /// </summary>
    private async Task OnQueryTextChange(string val)
    {
        // Every text change re-queries from page one.
        _queryText = val;
        await ResetQueryPage();
    }

    /// <summary>
    /// 上一页
    /// </summary>
    private async Task OnClickPrePage()
    {
        // Page 1 is the lower bound.
        if (_currentPage == 1)
        {
            return;
        }
        _currentPage--;
        await QueryConsumptionList();
    }

    /// <summary>
    /// 下一页
    /// </summary>
    private async Task OnClickNextPage()
    {
        // TotalPage is the upper bound, and it is at least 1 even with no rows. Example: 25 rows
        // at 12 per page gives ceiling(2.08), which is 3 pages.
        if (_currentPage == TotalPage)
        {
            return;
        }
        _currentPage++;
        await QueryConsumptionList();
    }
    #endregion

    #region 筛选

    /// <summary>
    /// 打开筛选弹窗
    /// </summary>
    /// <returns></returns>
    private async Task OnClickFilter()
    {
        // The current filter model is handed to the dialog under "FilterParam".
        var option = new DialogCompOption()
        {
            Title = "",
            ComponentParamters = new Dictionary<string, object?>
            {
                ["FilterParam"] = _filterParam,
            },
        };
        // The dialog's result replaces the filter. If the result is null, QueryConsumptionList
        // replaces it with a new default filter.
        _filterParam = await AlertDialog.ShowDialog<ShopOrderFilterDialog, ShopOrderFilterViewModel>(option);
        await ResetQueryPage();
    }

    #endregion

    #region 测试

    /// <summary>
    /// 进入订单管理页
    /// </summary>
    /// <returns></returns>
    private async Task OnClickTestManage()
    {
        // Opening the test management page requires PosOperateType.标记取消正式单, the same permission
        // that OnMakingTest checks.
        if (!await RightVerifyPower(PosOperateType.标记取消正式单, 0))
        {
            return;
        }
        NavigateToPage("order-test-manage");
    }

    #endregion

    #region 右侧详细信息区域

    private async Task OnClipSerialNumber()
    {
        // Copies the serial number of the displayed detail, then shows a confirmation message.
        await ClipboardService.Copy(ConsumptionData?.SerialNumber);
        await AlertDialog.ShowInfoMessage("已复制");
    }

    private void OnSwitchMemberMobile()
    {
        // Only flips the flag; the markup decides how the mobile number is masked.
        _isMemberMobileMaskMode = !_isMemberMobileMaskMode;
    }

    private async Task OnClickPrintLog()
    {
        List<long> orders = new();
        // Order ids come from the list row of the selection, not from the detail logic; when no
        // row matches, the list stays empty.
        var consumptionInfo = _consumptionList.FirstOrDefault(x => x.Id == ConsumptionId);
        // OrderIds is a comma-separated string, so "101,102" becomes [101, 102]. A part that is
        // not a number makes Convert.ToInt64 throw.
        var orderIds = consumptionInfo?.OrderIds?.Split(",")?.ToList() ?? new List<string>();
        orders = orderIds.Select(x => Convert.ToInt64(x)).ToList();

        var option = new DialogCompOption()
        {
            Title = "",
            ComponentParamters = new Dictionary<string, object?>
            {
                ["OrderIds"] = orders
            },
        };
        // The dialog's result is not used.
        await AlertDialog.ShowDialog<OrderPrintRecordDialog, DialogResult>(option);
    }

    /// <summary>
    /// 点击查看操作日志
    /// </summary>
    private async Task OnClickOperationLog()
    {
        // Without a selection no dialog opens.
        if (ConsumptionId <= 0)
        {
            return;
        }
        // Viewing the log requires PosOperateType.查看操作日志.
        if (!await RightVerifyPower(PosOperateType.查看操作日志, 0))
        {
            return;
        }
        var option = new DialogCompOption()
        {
            Title = "",
            ComponentParamters = new Dictionary<string, object?>
            {
                ["ConsumptionId"] = ConsumptionId,
            },
        };
        await AlertDialog.ShowDialog<OrderOperationLogDialog, DialogResult>(option);
    }

    /// <summary>
    /// 设置测试单/取消测试单
    /// </summary>
    /// <param name="isTest"></param>
    /// <returns></returns>
    private async Task OnMakingTest(bool isTest)
    {
        // Only a settled (ClearPaid) consumption can be marked or unmarked, and only after the
        // permission check passes.
        if (ConsumptionData == null || ConsumptionData.Id <= 0)
        {
            await AlertDialog.ShowErrorMessage("请选择单据！");
            return;
        }
        if (ConsumptionData.ConsumptionStatus != DiningOrderStatus.ClearPaid)
        {
            await AlertDialog.ShowErrorMessage("消费单未结账，无法标注测试单！");
            return;
        }
        if (!await RightVerifyPower(PosOperateType.标记取消正式单, 0))
        {
            return;
        }

        await InvokeInLoadingWithLoadingTimer(async () =>
        {
            // isTest chooses between marking and unmarking.
            await OrderService.MakingTest(ConsumptionData.Id, isTest);
            // Reloads only the detail so the new flag shows; the list is not queried again.
            _consumptionLogic = await ConsumptionService.CreateConsumptionLogicByConsumptionId(ConsumptionId);
            await AlertDialog.ShowInfoMessage("操作成功！");
        });
    }

    /// <summary>
    /// 退押金
    /// </summary>
    /// <returns></returns>
    private async Task RefundDeposit()
    {
        // UIHelper performs the deposit refund for the selected consumption. The list is then
        // re-queried, which also reloads the detail.
        await Invoke(async () =>
        {
            await UIHelper.SnackRefundDeposit(AlertDialog, ConsumptionId);
            await QueryConsumptionList();
        });
    }

    /// <summary>
    /// 退单或退菜
    /// </summary>
    /// <param name="type"></param>
    /// <returns></returns>
    private async Task OnReturnDish(string type)
    {
        // Both return paths require a loaded consumption that is settled and belongs to the
        // current business date.
        if (_consumptionLogic == null)
        {
            return;
        }
        if (_consumptionLogic.Consumption.ConsumptionStatus != DiningOrderStatus.ClearPaid)
        {
            await AlertDialog.ShowErrorMessage("订单状态非结账状态，无法操作");
            return;
        }
        if (_consumptionLogic.Consumption.BusinessDate != DataCache.Instance.CurrentBusinessDate)
        {
            await AlertDialog.ShowErrorMessage("订单非当前营业日，无法操作");
            return;
        }

        // type "1" returns the whole order, and "2" returns some items of a settled order; any
        // other value does nothing.
        if (type.Equals("1"))// 退单
        {
            await Invoke(async () =>
            {
                // Two checks run on top of the base permission. andOtherPower runs
                // CheckReturnItemsSpecialPermission as the current user, and checkOtherPower runs
                // it for the authorizing staff. Both pass a map of order item id to quantity,
                // covering items not yet returned (IsReturn != 1) whose free type is not
                // LastService.
                if (!await RightVerifyPower(PosOperateType.退单, 0, andOtherPower: () =>
                    {
                        return UIHelper.CheckReturnItemsSpecialPermission(AlertDialog, _consumptionLogic.Consumption.Id, _consumptionLogic.OrderItems, _consumptionLogic.OrderItems.Where(t => t.IsReturn != 1 && t.FreeType != FreeDishType.LastService).ToDictionary(k => k.Id, v => v.ItemNum), LocalData.CurrentUser);
                    }, checkOtherPower: (authStaff) =>
                    {
                        return UIHelper.CheckReturnItemsSpecialPermission(AlertDialog, _consumptionLogic.Consumption.Id, _consumptionLogic.OrderItems, _consumptionLogic.OrderItems.Where(t => t.IsReturn != 1 && t.FreeType != FreeDishType.LastService).ToDictionary(k => k.Id, v => v.ItemNum), authStaff);
                    }))
                {
                    return;
                }
                // 开启退单弹窗
                var option = new DialogCompOption()
                {
                    Title = "退单原因",
                    Size = Size.ExtraExtraLarge,
                    ComponentParamters = new Dictionary<string, object?>
                    {
                        ["OrderLogic"] = _consumptionLogic,
                    },
                };
                // A null result means the dialog was dismissed, and nothing is returned.
                var result = await AlertDialog.ShowDialog<ReturnOrderDialog, ReturnOrderDialogResult?>(option);
                if (result != null)
                {
                    await InvokeInLoadingWithLoadingTimer(async () =>
                    {
                        // Authorizer and operator come from LocalData. The dialog result supplies
                        // the reason and whether a kitchen bill is printed.
                        await ConsumptionService.ReturnOrder(new ReturnOrderParamVModel()
                        {
                            AuthId = LocalData.AuthStaffId,
                            AuthName = LocalData.AuthStaffName,
                            OperatorId = LocalData.CurrentStaffId,
                            OperatorName = LocalData.CurrentStaffName,
                            ConsumptionId = ConsumptionData.Id,
                            PrintKitBill = result.PrintKitBill,
                            ReasonId = result.ReasonId,
                            ReasonName = result.ReasonName
                        });
                        await AlertDialog.ShowInfoMessage("订单" + ConsumptionData.SerialNumber + "退单成功");
                        // Re-querying refreshes both the list and the detail.
                        await QueryConsumptionList();
                    }, "退单中..");
                }
            });
        }
        else if (type.Equals("2"))// 部分退菜订单处理
        {
            #region 部分退菜订单处理

            // Partial return is refused, with advice to re-settle instead, in five cases: the
            // order has promotions, no item has IsReturn 0, the order has fees, a successful pay
            // uses one of the six listed pattern types, or the consumption spans more than one
            // order.
            if (_consumptionLogic.ConsumptionPromos.Count > 0)
            {
                await AlertDialog.ShowErrorMessage("订单存在优惠，不能部分退菜，请反结账进行操作");
                return;
            }
            if (!_consumptionLogic.OrderItems.Any(t => t.IsReturn == 0))
            {
                await AlertDialog.ShowErrorMessage("没有可退菜品");
                return;
            }
            if (_consumptionLogic.OrderFees.Count > 0)
            {
                await AlertDialog.ShowErrorMessage("订单存在服务费或押金，不能部分退菜，请反结账进行操作");
                return;
            }
            // Only successful pays are counted; a failed pay of these types does not block.
            if (_consumptionLogic.Pays.Any(t => t.Pay.IsSuccessPay && (t.Pay.PaymentPatternType == PaymentPatternType.Exchange
                                                                       || t.Pay.PaymentPatternType == PaymentPatternType.MerchantCoupons
                                                                       || t.Pay.PaymentPatternType == PaymentPatternType.Coupons
                                                                       || t.Pay.PaymentPatternType == PaymentPatternType.TravelDealsPartner
                                                                       || t.Pay.PaymentPatternType == PaymentPatternType.PointCash
                                                                       || t.Pay.PaymentPatternType == PaymentPatternType.NoCashPartner)))
            {
                await AlertDialog.ShowErrorMessage("订单使用了积分、抵用券、或团购券支付，不能部分退菜，请反结账进行操作");
                return;
            }
            if (_consumptionLogic.Orders.Count > 1)
            {
                await AlertDialog.ShowErrorMessage("联台订单不能部分退菜，请反结账进行操作");
                return;
            }
            await Invoke(async () =>
            {
                var option = new DialogCompOption()
                {
                    Title = "退菜",
                    Size = Size.ExtraExtraLarge,
                    ComponentParamters = new Dictionary<string, object?>
                    {
                        ["OrderLogic"] = _consumptionLogic,
                    },
                };
                // Only a Yes result re-queries the list.
                var result = await AlertDialog.ShowDialog<ReturnOrderItemForSettledDialog, DialogResult>(option);
                if (result == DialogResult.Yes)
                {
                    await QueryConsumptionList();
                }
            });
            #endregion
        }
    }

    /// <summary>
    /// 反结账
    /// </summary>
    /// <returns></returns>
    private async Task OnReSettle()
    {
        // Re-settling has several gates in order. The consumption must be loaded and ClearPaid,
        // and it must pass the time-limit and business-day rules and a permission check. Then, by
        // order property, a reason dialog and a service call follow.
        if (_consumptionLogic == null)
        {
            return;
        }
        if (_consumptionLogic.Consumption.ConsumptionStatus != DiningOrderStatus.ClearPaid)
        {
            await AlertDialog.ShowErrorMessage("订单状态非结账状态，无法操作");
            return;
        }
        bool isCrossDayReSettle = false;// 是否是跨营业日反结账
        var config = DataCache.Instance.OnlineConfig;// 总部线上配置
        // When the online config is set to Limit, the bill time must be later than N hours or N
        // days ago. Example with N = 24 hours: a bill at 10:00 yesterday checked at 11:00 today
        // falls before the 11:00 yesterday cutoff and is refused.
        if (config.ReverseCheckoutRefundTimeLimitSettings == (int)ReverseCheckoutRefundTimeLimitEnum.Limit)
        {
            // 限制反结账的时间
            if (config.ReverseCheckoutRefundTimeSettingsType == (int)ReverseCheckoutRefundTimeSettingsTypeEnum.时)
            {
                if (_consumptionLogic.Consumption.BillDate <= RMSDateTime.Now.AddHours(-config.ReverseCheckoutRefundTimeSettings))
                {
                    await AlertDialog.ShowErrorMessage($"结账时间已大于{config.ReverseCheckoutRefundTimeSettings}小时，不能反结账");
                    return;
                }
            }
            else if (config.ReverseCheckoutRefundTimeSettingsType == (int)ReverseCheckoutRefundTimeSettingsTypeEnum.天)
            {
                if (_consumptionLogic.Consumption.BillDate <= RMSDateTime.Now.AddDays(-config.ReverseCheckoutRefundTimeSettings))
                {
                    await AlertDialog.ShowErrorMessage($"结账时间已大于{config.ReverseCheckoutRefundTimeSettings}天，不能反结账");
                    return;
                }
            }
        }
        // For another business day, the request is blocked if the config says NotAllowCrossDay.
        // Otherwise it needs the cross-day permission and is flagged as cross-day. Same-day
        // re-settlement needs the normal permission.
        if (_consumptionLogic.Consumption.BusinessDate != DataCache.Instance.CurrentBusinessDate)
        {
            if (config.ReverseCheckoutRefundTimeLimitSettings == (int)ReverseCheckoutRefundTimeLimitEnum.NotAllowCrossDay)
            {
                await AlertDialog.ShowErrorMessage("不能跨营业日反结账！");
                return;
            }
            else
            {
                if (!await RightVerifyPower(PosOperateType.跨营业日反结账, 0))
                {
                    return;
                }
                isCrossDayReSettle = true;
            }
        }
        else
        {
            if (!await RightVerifyPower(PosOperateType.反结账, 0))
            {
                return;
            }
        }

        // Snack orders are re-settled through this device's snack cart, so the cart must first be
        // empty and free of payments.
        if (_consumptionLogic.Consumption.OrderProperty == OrderPropertyType.Snack)
        {
            #region 快餐反结账
            // When the service is null, the cart checks are skipped.
            var snackService = await OrderService.CreatePOSSnackSettle(SecurityUtil.ClientId, LocalData.TerminalId);
            if (snackService != null)
            {
                if (snackService.OrderLogic.GetShopCartItems().IsNullOrEmpty() == false)
                {
                    // Yes opens the snack page; either way, the re-settlement stops here.
                    if (await AlertDialog.ShowConfirm("当前设备购物车占用中，请清空购物车再操作！", "操作提示", size: Size.Small, confirmText: "去处理", cancelText: "取消") == DialogResult.Yes)
                    {
                        NavigateToPage("/snack-orderdish-index");
                    }
                    return;
                }
                else if (snackService.OrderLogic.ExistsPay)
                {
                    await AlertDialog.ShowErrorMessage("当前设备订单存在支付，请选撤销支付再操作！");
                    return;
                }
            }
            #endregion
            #region 选择反结账原因
            var option = new DialogCompOption()
            {
                Title = "反结账原因",
            };
            // A null result means no reason was chosen, and nothing changes.
            var result = await AlertDialog.ShowDialog<SelectReSettleReasonDialog, SelectReSettleReasonDialogResult?>(option);
            if (result == null)
            {
                return;
            }
            #endregion

            // isOk becomes true only after ReSettleForSnack returns without throwing, so the page
            // navigates only after a completed call.
            bool isOk = false;
            await InvokeInLoadingWithLoadingTimer(async () =>
            {
                await ConsumptionService.ReSettleForSnack(new ConsumptionReSettleParamVModel()
                {
                    AuthId = LocalData.AuthStaffId,
                    AuthName = LocalData.AuthStaffName,
                    ConsumptionId = _consumptionLogic.Consumption.Id,
                    TerminalId = LocalData.TerminalId,
                    DeviceSn = SecurityUtil.ClientId,
                    OperatorId = LocalData.CurrentStaffId,
                    OperatorName = LocalData.CurrentStaffName,
                    ReasonId = result.ReasonId,
                    ReasonName = result.ReasonText,
                    IsCrossDayReSettle = isCrossDayReSettle
                });
                isOk = true;
            });
            if (isOk)
            {
                NavigateToPage("/snack-orderdish-index");
            }
        }
        else if (_consumptionLogic.Consumption.OrderProperty == OrderPropertyType.Standard)
        {
            #region 选择反结账原因
            var option = new DialogCompOption()
            {
                Title = "反结账原因",
            };
            var result = await AlertDialog.ShowDialog<SelectReSettleReasonDialog, SelectReSettleReasonDialogResult?>(option);
            if (result == null)
            {
                return;
            }
            #endregion

            bool isOk = false;
            await InvokeInLoadingWithLoadingTimer(async () =>
            {
                // For standard orders, the tables are told to refresh and the table data is
                // queried again before isOk is set.
                await ConsumptionService.ReSettleForStandart(new ConsumptionReSettleParamVModel()
                {
                    AuthId = LocalData.AuthStaffId,
                    AuthName = LocalData.AuthStaffName,
                    ConsumptionId = _consumptionLogic.Consumption.Id,
                    TerminalId = LocalData.TerminalId,
                    DeviceSn = SecurityUtil.ClientId,
                    OperatorId = LocalData.CurrentStaffId,
                    OperatorName = LocalData.CurrentStaffName,
                    ReasonId = result.ReasonId,
                    ReasonName = result.ReasonText,
                    IsCrossDayReSettle = isCrossDayReSettle
                });
                LocalData.LocalMessage.SendTableRefreshMsg();
                await TableOrderDataManager.ManaulQuery();
                isOk = true;
            });
            if (isOk)
            {
                // After success, the consumption is rebuilt from the shop cart and opened in the
                // ordering flow with isOnlyPay true. The list is then re-queried.
                var disCartLogic = (await ConsumptionService.CreateConsumptionServiceFromShopCart(ConsumptionId)).OrderLogic;
                await UIHelper.StandardOrderDish(AlertDialog, disCartLogic.MainOrder.Order, true);
                await QueryConsumptionList();
            }
        }
        else
        {
            // Any other order property is refused.
            await AlertDialog.ShowErrorMessage("外卖订单不允许反结账");
        }

    }

    /// <summary>
    /// 发票开票
    /// </summary>
    /// <returns></returns>
    private async Task OnInvoice()
    {
        // Without a selection there is nothing to invoice.
        if (ConsumptionId <= 0)
        {
            return;
        }

        await Invoke(async () =>
        {
            // InvoiceStatus 0 or 3 opens the issuing dialog; any other status goes to the
            // flush-red branch.
            if (ConsumptionData.InvoiceStatus == 0 || ConsumptionData.InvoiceStatus == 3)// 未开票 开票失败
            {
                // 查询最新状态
                var orderBusiness = new OrderBusiness();
                // The stored consumption is read again so that a changed status is caught. A
                // missing record, or one that is not ClearPaid, throws MessageException.
                var consumption = orderBusiness.GetConsumptionById(ConsumptionId);
                if (consumption == null || consumption.ConsumptionStatus != (int)DiningOrderStatus.ClearPaid)
                {
                    throw new MessageException("订单状态错误");
                }

                // OrderAmount is the actual total. Both invoice amounts come from GetInvoiceAmount
                // with the arguments shown.
                var param = new ApplyInvoiceRequestVModel()
                {
                    OrderType = InvoiceOrderType.PosOrder,
                    OrderId = ConsumptionId,
                    OrderAmount = ConsumptionData.TotalActualAmount,
                    InvoiceAmount = _consumptionLogic.GetInvoiceAmount(PaymentPatternType.Cash),
                    WithOutCradInvoiceAmount = _consumptionLogic.GetInvoiceAmount(PaymentPatternType.YiCarte, true),// 排除一卡平台菜可开金额
                    OrderSerial = ConsumptionData.SerialNumber,
                    CardId = ConsumptionData.CardId
                };
                var option = new DialogCompOption()
                {
                    Title = "开发票",
                    ComponentParamters = new Dictionary<string, object?>
                    {
                        ["InvoiceParam"] = param,
                        ["OpenInvoiceCallBack"] = new Func<ApplyInvoiceRequestVModel, ApplyInvoiceResultVModel, Task>((p1, p2) =>
                        {
                            return OrderService.OpenInvoice(p1, p2);
                        }),
                    },
                };
                // 开发票
                var res = await AlertDialog.ShowDialog<OpenInvoiceDialog, ApplyInvoiceResultVModel>(option);
                // A null result, or a result with an empty ErrMsg, counts as done and the detail
                // is reloaded. Otherwise ErrMsg is shown.
                if (res == null || res.ErrMsg.IsNullOrEmpty())
                {
                    // 重新查询订单
                    _consumptionLogic = await ConsumptionService.CreateConsumptionLogicByConsumptionId(ConsumptionId);

                    await AlertDialog.ShowInfoMessage("操作完成");
                }
                else
                {
                    await AlertDialog.ShowErrorMessage(res.ErrMsg);
                }
            }
            else
            {
                // Without stored InvoiceResult JSON there is nothing to flush.
                if (ConsumptionData.InvoiceResult.IsNullOrEmpty())
                {
                    await AlertDialog.ShowErrorMessage("该订单没有开票记录");
                    return;
                }
                else
                {
                    // 开票冲红
                    var list = JsonConvert.DeserializeObject<List<ConsumptionInvoiceResultVModel>>(ConsumptionData.InvoiceResult);
                    // The invoice type is taken from the first stored record, and all record ids
                    // are passed to the dialog. Its callback forwards a given id to
                    // OrderService.InvoiceFlushRed.
                    var option = new DialogCompOption()
                    {
                        Title = "发票冲红",
                        ComponentParamters = new Dictionary<string, object?>
                        {
                            ["OrderType"] = InvoiceOrderType.PosOrder,
                            ["OrderId"] = ConsumptionId,
                            ["InvoiceType"] = (InvoiceType)list.First().InvoiceType,
                            ["InvoiceRecordIds"] = list.Select(x => x.InvoiceRecordId).ToList(),
                            ["InvoiceFlushRedCallBack"] = new Func<long, Task>((cid) =>
                            {
                                return OrderService.InvoiceFlushRed(cid);
                            }),
                        },
                    };
                    var res = await AlertDialog.ShowDialog<InvoiceFlushRedDialog, DialogResult>(option);
                    // Only a Yes result reloads the detail.
                    if (res == DialogResult.Yes)
                    {
                        _consumptionLogic = await ConsumptionService.CreateConsumptionLogicByConsumptionId(ConsumptionId);
                        await AlertDialog.ShowInfoMessage("操作完成");
                    }
                }
            }
        });
    }

    /// <summary>
    /// 发票操作日志
    /// </summary>
    /// <returns></returns>
    private async Task OnInvoiceLog()
    {
        // Opens the same dialog as OnClickOperationLog, but with IsQueryInvoiceLogMode true and
        // without a permission check.
        if (ConsumptionId <= 0)
        {
            return;
        }
        var option = new DialogCompOption()
        {
            Title = "",
            ComponentParamters = new Dictionary<string, object?>
            {
                ["ConsumptionId"] = ConsumptionId,
                ["IsQueryInvoiceLogMode"] = true,
            },
        };
        await AlertDialog.ShowDialog<OrderOperationLogDialog, DialogResult>(option);
    }

    /// <summary>
    /// 作废订单
    /// </summary>
    /// <returns></returns>
    private async Task OnCancelOrder()
    {
        await Invoke(async () =>
        {
            // Cancelling is limited to the current business day and to holders of
            // PosOperateType.作废订单.
            if (_consumptionLogic.Consumption.BusinessDate != DataCache.Instance.CurrentBusinessDate)
            {
                await AlertDialog.ShowErrorMessage("非当前营业日，不允许作废订单！");
                return;
            }

            if (!await RightVerifyPower(PosOperateType.作废订单, 0))
            {
                return;
            }

            var option = new DialogCompOption()
            {
                Title = "选择作废原因",
                Size = Size.ExtraExtraLarge,
                ModalClass = "m-bs-custom-modal m-bs-order-page-modal",
            };
            // A null result means the dialog was dismissed.
            var result = await AlertDialog.ShowDialog<CancelOrderDialog, CancelOrderParamVModel>(option);
            if (result != null)
            {
                await InvokeInLoadingWithLoadingTimer(async () =>
                {
                    // The order is cancelled through a logic rebuilt from the shop cart. Then the
                    // list is re-queried, a table refresh message is sent and the table data is
                    // queried again.
                    var ending = await ConsumptionService.CreateConsumptionServiceFromShopCart(ConsumptionId);
                    await ending.CancelOrder(result);
                    await QueryConsumptionList();
                    LocalData.LocalMessage.SendTableRefreshMsg();
                    await TableOrderDataManager.ManaulQuery();
                }, "作废中..");
            }
        });
    }
    #endregion

    #region 打印

    /// <summary>
    /// 补打
    /// </summary>
    /// <param name="item"></param>
    /// <returns></returns>
    private async Task OnRePrint(SelectedItem selectedItem)
    {
        // Value holds the ticket type as a number string; a value that is not numeric makes
        // Convert.ToInt32 throw.
        var ticketIndex = Convert.ToInt32(selectedItem.Value);
        var ticketType = (PrintTicketType)ticketIndex;
        // Set for the three kitchen ticket types, which let the user choose which dishes to print.
        bool isSelectDish = false;
        // Each listed ticket type has its own permission, and a denied check ends the reprint.
        // Types not listed here print with no check.
        if (ticketType == PrintTicketType.洗浆厂凭证)
        {
            if (!await RightVerifyPower(PosOperateType.补打水单, 0))
            {
                return;
            }
        }
        else if (ticketType == PrintTicketType.打印一卡平台消费记录)
        {
            if (!await RightVerifyPower(PosOperateType.补打一卡平台消费记录, 0))
            {
                return;
            }
        }
        else if ((int)ticketType == (int)PrintTicketType.萝莉斯厨打小票)
        {
            if (!await RightVerifyPower(PosOperateType.补打厨打小票, 0))
            {
                return;
            }
            isSelectDish = true;
        }
        else if ((int)ticketType == (int)PrintTicketType.回锅厨打小票)
        {
            if (!await RightVerifyPower(PosOperateType.补打回锅小票, 0))
            {
                return;
            }
            isSelectDish = true;
        }
        else if ((int)ticketType == (int)PrintTicketType.加送厨打小票)
        {
            if (!await RightVerifyPower(PosOperateType.补打加送小票, 0))
            {
                return;
            }
            isSelectDish = true;
        }
        else if (ticketType == PrintTicketType.标签批量打印)
        {
            if (!await RightVerifyPower(PosOperateType.标签批量打印, 0))
            {
                return;
            }
        }

        var orderItems = new List<OrderItemData>();
        // 需要选择打印的菜品
        if (isSelectDish)
        {
            // Only main items are offered: normal type, not the second part of a package, not
            // NoParticipate and not NotDiner.
            orderItems = _consumptionLogic.OrderItems ?? new List<OrderItemData>();
            // 排除附属菜
            orderItems = orderItems.Where(x => x.ItemType == OrderDishItemType.Normal
            && x.PackageFlag != OrderDishPackageFlag.Second
            && x.MultiFlag != OrderDishMultiFlag.NoParticipate
            && x.CohereFlag != OrderDishCohereFlag.NotDiner).ToList();
            // With no eligible items the dialog is skipped and orderItems stays empty, so later
            // every order prints in full.
            if (orderItems.Count > 0)
            {
                var chooseItemViewModels = new List<ChoiceReprintDishViewModel>();
                foreach (var item in orderItems)
                {
                    // Each item and each of its child items starts unchecked.
                    var chooseDishViewModel = new ChoiceReprintDishViewModel
                    {
                        OrderItemData = item,
                        IsChecked = false,
                        ChildItems = item.ChildItems.Select(x => new ChoiceReprintDishViewModel
                        {
                            OrderItemData = x,
                            IsChecked = false
                        }).ToList()
                    };
                    chooseItemViewModels.Add(chooseDishViewModel);
                }

                #region 选择菜品

                var optionDish = new DialogCompOption()
                {
                    Title = "",

                    ComponentParamters = new Dictionary<string, object?>
                    {
                        ["Title"] = "请选择要打印的菜品",
                        ["ViewModels"] = chooseItemViewModels,
                        ["TicketTypeName"] = ticketType.GetDescription()
                    },
                };
                var chooseItems = await AlertDialog.ShowDialog<ChoiceReprintDishDialog, List<OrderItemData>>(optionDish);
                // A cancelled or empty selection ends the reprint.
                if (chooseItems == null || !chooseItems.Any())
                {
                    return;
                }
                orderItems = chooseItems;

                #endregion
            }
        }

        await InvokeInLoadingWithLoadingTimer(async () =>
        {
            // OpertionOn stamps the time of the print operation.
            var printService = new PrintService()
            {
                OpertionOn = DateTime.Now,
            };
            try
            {
                // These two types print once for the whole consumption. The main order's items are
                // replaced by all items of the logic, and PrintRechargeConsumption also runs.
                if (ticketType == PrintTicketType.洗浆厂凭证
                    || ticketType == PrintTicketType.标签批量打印)
                {
                    var orderModel = new PrintOrderModel
                    {
                        Logic = _consumptionLogic.DeepClone(),
                        OrderModel = _consumptionLogic.MainOrder.DeepClone()
                    };
                    orderModel.OrderModel.OrderItems.Clear();
                    orderModel.OrderModel.OrderItems.AddRange(orderModel.Logic.OrderItems);

                    await printService.AddTicketPrintTask(orderModel, ticketType, true, "补打");
                    await printService.PrintRechargeConsumption(_consumptionLogic.DeepClone(), true);
                }
                else
                {
                    // The other ticket types print one ticket per order. With a dish selection,
                    // only orders that own a chosen item print, and each such ticket gets only the
                    // chosen items of its own order.
                    foreach (var item in _consumptionLogic.Orders)
                    {
                        var orderModel = new PrintOrderModel
                        {
                            Logic = _consumptionLogic.DeepClone(),
                            OrderModel = item.DeepClone()
                        };

                        // orderItems is non-empty only after a dish selection.
                        if (orderItems?.Count > 0)
                        {
                            if (orderItems.Where(x => x.OrderId == item.Order.Id).ToList().Count > 0)
                            {
                                orderModel.OrderModel.OrderItems.Clear();
                                orderModel.OrderModel.OrderItems.AddRange(orderItems.Where(x => x.OrderId == item.Order.Id));
                                await printService.AddTicketPrintTask(orderModel, ticketType, true, "补打");
                            }
                        }
                        else
                        {
                            await printService.AddTicketPrintTask(orderModel, ticketType, true, "补打");
                        }
                    }
                }

                // Records are saved once, after every print task has been added.
                await printService.BatchSaveRecord();
                await AlertDialog.ShowInfoMessage("打印命令已发送");
            }
            catch (Exception ex)
            {
                // Any failure while adding tasks or saving records is shown as an error message
                // instead of being rethrown.
                await AlertDialog.ShowErrorMessage(ex?.Message);
            }
        });
    }
    #endregion

    #region 去结账
    /// <summary>
    /// 去结账
    /// </summary>
    /// <returns></returns>
    private async Task OnGotoSettle()
    {
        // Takes an unsettled order back into its ordering or payment flow.
        await Invoke(async () =>
        {
            if (_consumptionLogic != null && _consumptionLogic.MainOrder != null)
            {
                // A table locked (LockStatus 1) by another staff member blocks the action; the
                // staff member holding the lock may continue.
                if (_consumptionLogic.MainOrder.Order.LockStatus == 1 && _consumptionLogic.MainOrder.Order.LastLockStaffId != LocalData.CurrentStaffId)
                {
                    await AlertDialog.ShowErrorMessage("请先解锁桌台");
                    return;
                }
            }

            if (_consumptionLogic.Consumption.OrderProperty == OrderPropertyType.Standard)
            {
                #region 正餐去结账
                // Relies on the numeric order of DiningOrderStatus: ClearPaid and any later status
                // count as closed, and the standard path returns silently.
                if (_consumptionLogic.Consumption.ConsumptionStatus >= DiningOrderStatus.ClearPaid)
                {
                    return;
                }

                // A fresh logic built from the shop cart checks the status a second time, now with
                // an error message.
                var orderLogic = (await ConsumptionService.CreateConsumptionServiceFromShopCart(ConsumptionId)).OrderLogic;

                if (orderLogic.Consumption.ConsumptionStatus >= DiningOrderStatus.ClearPaid)
                {
                    await AlertDialog.ShowErrorMessage("订单状态错误，无法操作");
                    return;
                }

                // isOnlyPay is true when the cart holds no items and CanCheckOut returns true.
                var isOnlyPay = !orderLogic.HasShopCartItem && orderLogic.CanCheckOut();
                if (orderLogic.Consumption.OrderProperty == OrderPropertyType.Standard)
                {
                    await UIHelper.StandardOrderDish(AlertDialog, orderLogic.MainOrder.Order, isOnlyPay);
                    await QueryConsumptionList();
                }
                #endregion
            }
            else if (_consumptionLogic.Consumption.OrderProperty == OrderPropertyType.Snack && _consumptionLogic.Consumption.ConsumptionStatus <= DiningOrderStatus.SnackOrdered)
            {
                #region 快餐去结账
                // Snack orders at or before SnackOrdered: the stored status is read again, and a
                // closed one is refused.
                if (new OrderBusiness().GetConsumptionById(_consumptionLogic.Consumption.Id).ConsumptionStatus >= (int)DiningOrderStatus.ClearPaid)
                {
                    await AlertDialog.ShowErrorMessage("订单状态错误，无法操作");
                    return;
                }
                var snackService = await OrderService.CreatePOSSnackSettle(SecurityUtil.ClientId, LocalData.TerminalId);
                // With no snack service for this terminal, the order is restored into this
                // terminal's cart and the snack page opens.
                if (snackService == null)
                {
                    // 购物车为空 恢复购物车
                    await InvokeInLoadingWithLoadingTimer(async () =>
                    {
                        await ConsumptionService.RestoreOrderToShopCart(_consumptionLogic.Consumption.Id, SecurityUtil.ClientId, LocalData.TerminalId);
                        NavigateToPage("/snack-orderdish-index");
                    });
                    return;
                }

                // An occupied cart asks for confirmation before going to the snack page. Ordered
                // items outside the cart, or existing payments, block the action.
                if (snackService.OrderLogic.GetShopCartItems().IsNullOrEmpty() == false)
                {
                    if (await AlertDialog.ShowConfirm("当前设备购物车占用中，请清空购物车再操作！", "操作提示", size: Size.Small, confirmText: "去处理", cancelText: "取消") == DialogResult.Yes)
                    {
                        NavigateToPage("/snack-orderdish-index");
                    }
                    return;
                }
                else if (snackService.OrderLogic.OrderItems.Any(t => !t.IsShopCart))
                {
                    await AlertDialog.ShowErrorMessage("当前设备订单已存在下单商品，无法操作");
                    return;
                }
                else if (snackService.OrderLogic.ExistsPay)
                {
                    await AlertDialog.ShowErrorMessage("当前设备订单已存在支付信息，无法操作");
                    return;
                }

                await InvokeInLoadingWithLoadingTimer(async () =>
                {
                    // If a hang order exists for this consumption, it is restored through
                    // ReStoreFromHangOrder; otherwise RestoreSnackOrder is used. Both paths then
                    // open the snack page.
                    var tempHangOrder = new OrderBusiness().GetSnackHangOrder(_consumptionLogic.Consumption.Id);
                    if (tempHangOrder != null)
                    {
                        #region 如果是快餐挂单状态，需要清除上次的挂单信息
                        await snackService.ReStoreFromHangOrder(tempHangOrder.Id, SecurityUtil.ClientId, LocalData.TerminalId);
                        #endregion
                    }
                    else
                    {
                        await snackService.RestoreSnackOrder(_consumptionLogic.Consumption.Id, SecurityUtil.ClientId, LocalData.TerminalId);
                    }
                    NavigateToPage("/snack-orderdish-index");
                });
                #endregion
            }

        });
    }

    #endregion
}
