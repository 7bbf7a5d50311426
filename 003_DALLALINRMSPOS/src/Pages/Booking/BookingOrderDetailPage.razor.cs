/*
 * Code-behind for a Blazor booking order detail page. It loads one booking by OrderId through
 * BookingApi, unpacks the Zstd-compressed dish list, looks up the booking's time slot in DataCache
 * and fetches the member card when one is linked. HistoryOrderId records the last loaded id, so a
 * fetch happens only at initialization or when the parent passes a different OrderId. The cancel,
 * edit, arrival, deposit and print actions check permissions or open dialogs, tell the parent
 * through EventCallbacks, and reload the detail when a dialog reports success.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using DALLALIN.RMS.Business.Apis;
using DALLALIN.RMS.Business.Infrastructure;
using DALLALIN.RMS.Business.Services.Print;
using DALLALIN.RMS.BusinessLogicCommon;
using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.BusinessLogicCommon.Enums.Booking;
using DALLALIN.RMS.BusinessLogicCommon.Models;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic;
using DALLALIN.RMS.BusinessLogicCommon.PrintModel;
using DALLALIN.RMS.BusinessLogicCommon.PrintModel.Booking;
using DALLALIN.RMS.Business;
using DALLALIN.RMS.Common;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Models.Entitys;
using DALLALIN.RMS.Models.Enums;
using DALLALIN.RMS.Models.ViewModels.Booking;
using DALLALIN.RMS.Models.ViewModels.Deposit;
using DALLALIN.RMS.POS.Components;
using DALLALIN.RMS.POS.Components.Cores;
using DALLALIN.RMS.POS.Cores.Models;
using DALLALIN.RMS.POS.Pages.Member;
using BootstrapBlazor.Components;
using Newtonsoft.Json;
using SqlSugar;
using System.Runtime.CompilerServices;
using Role = DALLALIN.RMS.BusinessLogicCommon.Enums.Role;
using PrintService = DALLALIN.RMS.Business.Services.Print.PrintService;

namespace DALLALIN.RMS.POS.Pages.Booking;

public partial class BookingOrderDetailPage: BasePage
{
    /// <summary>
    /// Set by the parent; the page reloads only when this differs from HistoryOrderId.
    /// </summary>
    [Parameter]
    public long OrderId { get; set; }
    
    /// <summary>
    /// 是否展示加普通订单搜索结果
    /// </summary>
    [Parameter]
    public bool IsShowSearchResult { get; set; }
    
    /// <summary>
    /// 预订状态变更通知外部
    /// </summary>
    [Parameter]
    public EventCallback OnBookingStatusChange { get; set; }
    
    /// <summary>
    /// 订单改变通知外部
    /// </summary>
    [Parameter]
    public EventCallback<(long id, bool goEditBooking)> OnOrderIdChanged { get; set; }
    
    /// <summary>
    /// 查看订金通知外部
    /// </summary>
    [Parameter]
    public EventCallback<(long id,string serialNumber ,string customerName,string customerPhone)> OnDepositInfoChanged { get; set; }
    
    /// <summary>
    /// 预订订单详情
    /// </summary>
    public BookingOrderDetailViewModel Order { get; set; } = new BookingOrderDetailViewModel();

    /// <summary>
    /// 预定当前的时段设置
    /// </summary>
    private BiBusinessTimespanInfo Timespan { get; set; }


    /// <summary>
    /// Decides whether the full customer phone number may be shown; it is read once at
    /// initialization.
    /// </summary>
    private bool IsShowCompletePhone { get; set; }
    
    protected override async Task OnInitializedAsync()
    {
        // Evaluated only in OnInitializedAsync, so a later OrderId change keeps the permission
        // result from the first render.
        IsShowCompletePhone = VerifyPower(Role.PosOperateType.PosSeeBookingOrderOriginalPhone)== VerifyPowerStatus.Right;
        // Recorded before loading so that OnParametersSetAsync, which runs after initialization,
        // finds equal ids and skips a second fetch of the same order.
        HistoryOrderId = OrderId;
        await GetBookingOrderDetailAsync();
        await base.OnInitializedAsync();
    }

    protected override async Task OnParametersSetAsync()
    {
        await base.OnParametersSetAsync();
        // Reload only on a real id change; for example, a parent re-render with 5 then 5 returns
        // here, while 5 then 8 fetches order 8.
        if (HistoryOrderId == OrderId)
        {
            return;
        }
        HistoryOrderId = OrderId;
        await GetBookingOrderDetailAsync(); 
    }
    
    /// <summary>
    /// Replaces Order wholesale inside the loading wrapper; when the API returns null, Order stays
    /// null and no dish, slot or member data is filled.
    /// </summary>
    private async Task GetBookingOrderDetailAsync()
    {
        await InvokeInLoadingWithLoadingTimer(async () =>
        {
            Order = await new BookingApi().GetBookingOrderDetailAsync(OrderId);
            if (Order != null)
            {
                // OrderDishDetailConfig holds Zstd-compressed JSON; it is decompressed and parsed
                // into DishItems, which PrintBooking later puts on the slip.
                var json = CompressUtil.UnCompressByZstdEncoding(Order.OrderDishDetailConfig);
                Order.DishItems = JsonConvert.DeserializeObject<List<OrderItemData>>(json);
                // The slot comes from the in-memory cache; when no id matches, Timespan is null
                // and GetTimeSpanDesc returns an empty string.
                Timespan = DataCache.Instance.BusinessTimespans.FirstOrDefault(x =>
                    x.BusinessTimespanId == Order.BusinessTimespanId);
                // The member card is fetched only for a positive card id.
                if (Order.MemberCardId > 0)
                {
                    Order.MemberCardInfo = await new MemberApi().GetMemberCardById(Order.MemberCardId);
                }
            } 
        });
    }

    private async Task GoBackAsync()
    {
        // Sends id 0 with goEditBooking false to the parent, which decides where to navigate.
        await OnOrderIdChanged.InvokeAsync((0, false));
    }

    /// <summary>
    /// Called after an in-page change; StateHasChanged forces the re-render once the new data is in
    /// place.
    /// </summary>
    private async Task RefreshDetail()
    {
        await GetBookingOrderDetailAsync();
        StateHasChanged();
    }

    private string GetTimeSpanDesc()
    {
        if (Timespan == null)
        {
            return "";
        }

        // Format is the date, the abbreviated day name for the current culture, a pipe, then the
        // slot's display name.
        return Order.BookingTime.ToString("yyyy-MM-dd ddd") + "|" + Timespan.DisplayName;
    }

    private string GetTableDetail()
    {
        var tableDetail = "";
        if (string.IsNullOrEmpty(Order?.BookingTableConfig))
        {
            return tableDetail;
        }
        // BookingTableConfig is a JSON list of tables. Each table adds "【area】table;", so two
        // tables T1 and T2 in area A give "【A】T1;【A】T2;", with a trailing semicolon.
        var bookTables = JsonConvert.DeserializeObject<List<BookingTableItemViewModel>>(Order?.BookingTableConfig);
        bookTables?.ForEach(item =>
        {
            tableDetail += $"【{item.AreaName}】{item.TableName};";
        });

        return tableDetail;
    }
    
    /// <summary>
    /// 查看订金
    /// </summary>
    /// <returns></returns>
    private async Task ViewDepositDetails()
    {
        // The parent is notified before either dialog opens, whatever branch follows.
        await OnDepositInfoChanged.InvokeAsync((Order.Id, Order.SerialNumber, Order.CustomerName, Order.CustomerPhone));
        // An empty deposit list means no deposit has been taken, so the full-screen deposit dialog
        // opens in pay-only mode. A null list makes the comparison false, so that case falls
        // through to the records dialog.
        if (Order?.DepositOrderItems?.Count == 0)
        {
            var options = new DialogCompOption
            {
                Title = "",
                Size = Size.ExtraExtraLarge,
                FullScreen = true,
                ModalClass = "m-bs-fullscreen-modal",
                ComponentParamters = new Dictionary<string, object>
                {
                    {
                        nameof(Deposit.DepositIndexDialog.InitData), new DepositInitVModel
                        {
                            BookingOrderId = Order.Id,
                            BookingOrderNumber = Order.SerialNumber,
                            CustomerName = Order.CustomerName,
                            CustomerPhone = Order.CustomerPhone,
                            DepositType = DepositType.Book,
                        }
                    },
                    {
                        nameof(Deposit.DepositIndexDialog.CheckCustomerInfo),true
                    },
                    {
                        nameof(Deposit.DepositIndexDialog.OnlyPayDeposit),true
                    }
                }
            };
            // A non-null result means a deposit was recorded, so the detail is reloaded to show
            // it.
            var dialogResult = await AlertDialog.ShowDialog<Deposit.DepositIndexDialog, DepositOrderResponseModel>(options);
            if (dialogResult != null)
            {
                await GetBookingOrderDetailAsync();
                StateHasChanged();
            }
        }
        else
        {
            var options = new DialogCompOption
            {
                Title = "预定金收支记录",
                IsKeyboard = true,
                Size = Size.Large,
                ComponentParamters = new Dictionary<string, object>
                {
                    { nameof(Deposit.DepositCollectionRecordDialog.DepositRecords), Order.DepositOrderItems},
                    {
                        nameof(Deposit.DepositCollectionRecordDialog.InitData), new DepositInitVModel
                        {
                            BookingOrderId = Order.Id,
                            BookingOrderNumber = Order.SerialNumber,
                            CustomerName = Order.CustomerName,
                            CustomerPhone = Order.CustomerPhone,
                            DepositType = DepositType.Book,
                        }
                    }
                }
            };
            // Only a Yes result from the records dialog triggers a reload.
            var result = await AlertDialog.ShowDialog<Deposit.DepositCollectionRecordDialog, DialogResult>(options);
            if (result == DialogResult.Yes)
            {
                await GetBookingOrderDetailAsync();
                StateHasChanged();
            }
        }
    }

    /// <summary>
    /// 取消预订
    /// </summary>
    /// <returns></returns>
    private async Task CancelBooking()
    {
        // Without the unsubscribe permission nothing else runs.
        if (!await RightVerifyPower(Role.PosOperateType.PosBookingOrderUnsubscribe))
        {
            return;
        }
        // When deposit money remains, the user first confirms. No sends them to the deposit screen
        // to refund and ends the cancellation there; any other result goes on to the reason
        // dialog.
        if (Order.DepositRemainAmount > 0)
        {
            var isshow = new DialogCompOption
            {
                Title = "",
                IsKeyboard = false,
                Size = Size.Medium,
            };
            var dialogResult = await AlertDialog.ShowDialog<BookingCancelConfirmDialog, DialogResult>(isshow);
            if (dialogResult == DialogResult.No) // 去退订金  
            {
                await ViewDepositDetails();
                return;
            }
        }
        var options = new DialogCompOption
        {
            Title = "选择退订原因",
            IsKeyboard = true,
            Size = Size.Medium,
            ComponentParamters = new Dictionary<string, object>
            {
                {nameof(BookingCancelDialog.BookingOrderId), Order.Id}
            }
        };
        // The dialog receives only the order id and performs the cancellation itself. On Yes the
        // parent is told the status changed, then the detail is reloaded.
        var result = await AlertDialog.ShowDialog<BookingCancelDialog, DialogResult>(options);;
        if (result == DialogResult.Yes)
        {
            await OnBookingStatusChange.InvokeAsync();
            await GetBookingOrderDetailAsync();
        }
    }

    private async Task EditBookingAsync()
    {
        // The base edit permission is checked first.
        if (!await RightVerifyPower(Role.PosOperateType.PosBookingOrderEdit))
        {
            return;
        }
        // The extra operator permission is asked for only when the current staff member did not
        // create the booking; short-circuiting skips the prompt for the creator.
        if (Order.CreatedBy != ServiceContext.Current.User.StaffId && !await RightVerifyPower(Role.PosOperateType.EditBookingOrderOperator))
        {
            return;
        }
        // Hands the current id with goEditBooking true to the parent, which opens the edit view.
        await OnOrderIdChanged.InvokeAsync((OrderId, true));
    }

    private async Task MemberDetail()
    {
        var options = new DialogCompOption
        {
            Title = "会员信息",
            Size = Size.Large,
            ComponentParamters = new Dictionary<string, object>
            {
                {nameof(MemberCardDetailDialog.CardId), Order.MemberCardId},
            }
        };
        await AlertDialog.ShowDialog<MemberCardDetailDialog, bool>(options);
    }

    private async Task PrintBooking()
    {
        // Builds the slip from the loaded Order. Table names come from GetTableDetail and payment
        // lines from the deposit items. RefundTime is empty when the cancel time is null or the
        // default value.
        var model = new BookingPrintModel
        {
            OrgName = ServiceContext.Current.Shop.ShopName,
            SerialNumber = Order.SerialNumber,
            BookingTimeDesc = Order.GetShowTime(),
            DinerCount = Order.DinerCount.ToString(),
            BookingTableCount = Order.BookingTableCount.ToString(),
            CustomerName = Order.CustomerName,
            CustomerPhone = Order.CustomerPhone,
            BookingTableNames = GetTableDetail(),
            Remark = Order.Remark,
            CreateOn = Order.CreatedOn.ToDateHHmmssString(),
            OrderItems = Order.DishItems,
            OrderMemo = Order.ConsumptionRemark,
            DepositAmount = Order.DepositAmount.ToString(),
            OperatorName = ServiceContext.Current.User.UserName,
            PayRecords = Order.DepositOrderItems.Select(x => new BasePrintModel.PaymentRecord
            {
                PaymentPatternName = x.PaymentPatternName,
                PayAmount = x.ReceiveAmount.ToString(),
            }).ToList(),
            RefundTime = Order.CancelTime == null || DateTimeCoreUtil.IsDefaultDateTime(Order.CancelTime.Value) ? "" : Order.CancelTime.Value.ToDateHHmmssString(),
            RefundReason = Order.CancelRemark,
        };

        // The slip is saved as a print task here. The success message follows saving, not
        // physical printing.
        var printService = new PrintService();
        // Queues the slip as a booking print task.
        await printService.AddTicketPrintTask(model, PrintTicketType.BookingPrintBill);
        // Persists the queued task; it must follow AddTicketPrintTask or there is nothing to save.
        await printService.BatchSaveRecord();
        await AlertDialog.ShowInfoMessage("预订单打印成功");
    }
    
    
    /// <summary>
    /// 历史预订id
    /// </summary>
    private long HistoryOrderId;

    /// <summary>
    /// Arrival confirmation and table opening happen inside the dialog; on Yes the parent is told
    /// the status changed and the detail is reloaded.
    /// </summary>
    private async Task ArriveAndOpenTable()
    {
        var options = new DialogCompOption
        {
            Title = "确认到店并快速开台",
            IsKeyboard = true,
            Size = Size.Medium,
            ComponentParamters = new Dictionary<string, object>
            {
                {nameof(ConfirmArrivalDialog.BookingOrderId), Order.Id},
            }
        };
        var result = await AlertDialog.ShowDialog<ConfirmArrivalDialog, DialogResult>(options);
        if (result == DialogResult.Yes)
        {
            await OnBookingStatusChange.InvokeAsync();
            await GetBookingOrderDetailAsync();
        }
    }

    private int tabtype = 1;
    /// <summary>
    /// Maps a booking status to the CSS class for its badge; any other status gets no class.
    /// </summary>
    private string GetStatusClass(BookingOrderStatus status)
    {
        return status switch
        {
            BookingOrderStatus.UnArrived => "not-arrived",
            BookingOrderStatus.Arrival => "arrived",
             BookingOrderStatus.Overdue => "overdue",
            BookingOrderStatus.Cancel => "cancel",
            _ => "",
        };
    }
}
