/*
 * Lists booking orders for a date window, with per-status counts, inside a dialog. ParamModel is
 * built once on initialization, and later the time-filter and status handlers change it in place.
 * Each change re-queries through GetBookingOrderList, which replaces both the order list and the
 * status counts from a single API result. The arrival actions either confirm and refresh in place,
 * or hand off to another dialog or the table-open helper.
 */
using BootstrapBlazor.Components;
using DALLALIN.RMS.BusinessLogicCommon.Enums.Booking;
using DALLALIN.RMS.BusinessLogicCommon.Enums.Role;
using DALLALIN.RMS.BusinessLogicCommon.Models;
using DALLALIN.RMS.Business.Apis;
using DALLALIN.RMS.POS.Cores;
using DALLALIN.RMS.POS.Components;
using DALLALIN.RMS.POS.Components.Cores;
using DALLALIN.RMS.Models.ViewModels.Booking;

namespace DALLALIN.RMS.POS.Pages.Booking
{
    public partial class ShopBookingOverviewDialog : BaseDialog<DialogResult>
    {
        /// <summary>
        /// These keys must match the case labels in SelectTimeFilter; any other value leaves the
        /// date range unchanged.
        /// </summary>
        private const string todayTab = "today";
        private const string sevenDayTab = "7days";

        /// <summary>
        /// Assigned in OnInitializedAsync; the handlers dereference it, so they rely on
        /// initialization having run first.
        /// </summary>
        private BookingOrderListParamModel ParamModel { get; set; }

        /// <summary>
        /// 当前选中的时间筛选
        /// </summary>
        private string SelectedTimeFilter { get; set; } = todayTab;

        /// <summary>
        /// 预订单列表
        /// </summary>
        private PagedList<BookingOrderLisViewModel> BookingOrders { get; set; } = new PagedList<BookingOrderLisViewModel>();

        /// <summary>
        /// 预订单状态统计列表
        /// </summary>
        private List<BookingOrderListSummaryResponseModel.BookingOrderStatusCountItem> StatusCountList { get; set; } = new List<BookingOrderListSummaryResponseModel.BookingOrderStatusCountItem>();

        protected override async Task OnInitializedAsync()
        {
            // PageNum 1 with PageSize int.MaxValue asks for everything in one page, and the range
            // covers today from 00:00:00 to 23:59:59.
            ParamModel = new BookingOrderListParamModel
            {
                BeginTime = DateTime.Now.Date,
                EndTime = DateTime.Now.Date.AddDays(1).AddSeconds(-1),
                PageNum = 1,
                PageSize = int.MaxValue,
            };

            // The list is loaded before the base initialization runs.
            await GetBookingOrderList();

            await base.OnInitializedAsync();
        }

        /// <summary>
        /// 选择时间筛选
        /// </summary>
        /// <param name="filter">筛选类型</param>
        private async Task SelectTimeFilter(string filter)
        {
            // The selection is stored even for an unknown key, which hits the default branch and
            // reloads with the previous range.
            SelectedTimeFilter = filter;
            switch (SelectedTimeFilter)
            {
                case todayTab:
                    ParamModel.BeginTime = DateTime.Now.Date;
                    ParamModel.EndTime = DateTime.Now.Date.AddDays(1).AddSeconds(-1);
                    break;
                case sevenDayTab:

                    ParamModel.BeginTime = DateTime.Now.Date;
                    // Today plus eight days minus one second: for example, Monday 00:00:00 through
                    // the following Monday 23:59:59.
                    ParamModel.EndTime = DateTime.Now.Date.AddDays(8).AddSeconds(-1);
                    break;
                default:
                    break;
            }

            await GetBookingOrderList();
        }

        /// <summary>
        /// 查看更多
        /// </summary>
        private async Task SeeMore()
        {
            // The dialog closes before navigating away.
            await Close();
            NavigateToPage("/booking-index");
        }

        /// <summary>
        /// 刷新数据
        /// </summary>
        private async Task RefreshData()
        {
            await GetBookingOrderList();
        }

        private async Task OnStatusChange(BookingOrderStatus status)
        {
            // The status stays in ParamModel, so later time-filter changes and refreshes keep
            // filtering by it.
            ParamModel.Status = status;
            await GetBookingOrderList();
        }

        /// <summary>
        /// 获取预订单列表
        /// </summary>
        private async Task GetBookingOrderList()
        {
            await InvokeInLoadingWithLoadingTimer(async () =>
            {
                // The list and the counts come from one call with the same ParamModel, so they
                // always describe the same query.
                var result = await new BookingApi().GetBookingOrderListAsync(ParamModel);
                BookingOrders = result.PagedList;
                StatusCountList = result.StatusCountList;
            });
        }



        /// <summary>
        /// 获取客户联系方式
        /// </summary>
        private string GetCustomerDisplay(BookingOrderLisViewModel order)
        {
            // Produces text shaped like "name | arrive-time card-type level".
            return $"{order.ShowName} | {order.ShowArriveTime} {order.CardTypeName} {order.LevelName}";
        }

        /// <summary>
        /// 获取备用桌名称
        /// </summary>
        private string GetBackupTableName(BookingOrderLisViewModel order)
        {
            return $"备用桌:空桌×{order.SpareEmptyTableCount} 冷桌×{order.SpareColdTableCount} 整桌×{order.SpareWholeTableCount}";
        }

        /// <summary>
        /// 获取状态样式类
        /// </summary>
        private string GetStatusClass(BookingOrderStatus status)
        {
            // Statuses without a mapping get an empty class.
            return status switch
            {
                BookingOrderStatus.NotArrived => "not-arrived",
                BookingOrderStatus.Arrived => "arrived",
                BookingOrderStatus.Overdue => "overdue",
                BookingOrderStatus.Cancel => "cancel",
                _ => ""
            };
        }

        /// <summary>
        /// 到店并快速开台
        /// </summary>
        private async Task OnArrivalAndOpenTable(long orderId)
        {
            var dialogOption = new DialogCompOption
            {
                Title = "确认到店并快速开台",
                IsKeyboard = true,
                Size = Size.Medium,
                ComponentParamters = new Dictionary<string, object>
                {
                    { nameof(ConfirmArrivalDialog.BookingOrderId), orderId }
                }
            };

            // The parameter key uses nameof, so it matches the BookingOrderId property on
            // ConfirmArrivalDialog.
            var result = await AlertDialog.ShowDialog<ConfirmArrivalDialog, DialogResult>(dialogOption);

            // Only Yes closes this dialog; any other result leaves it open without a refresh.
            if (result.Equals(DialogResult.Yes))
            {
                await Close();
            }
        }

        /// <summary>
        /// 确认到店（不开台）
        /// </summary>
        private async Task ConfirmArrivalOnly(long orderId)
        {
            // When the permission check fails, the method returns before any loading indicator or
            // server call.
            if (!await RightVerifyPower(PosOperateType.BookingConfirmArrivalOnly))
            {
                return;
            }


            await InvokeInLoadingWithLoadingTimer(async () =>
            {
                // The confirmation, the message and the reload all run in order inside one loading
                // wrapper.
                await orderId.ConfirmArrial();
                await AlertDialog.ShowInfoMessage("确认到店成功");
                await RefreshData();
            });
        }

        /// <summary>
        /// 确认到店并开台
        /// </summary>
        private async Task ConfirmArrivalAndOpenTable(long orderId)
        {
            // Both permission checks must pass, in this order (the arrival-only operation type,
            // then open-table), before the table-open helper runs.
            await Invoke(async () =>
            {
                if (!await RightVerifyPower(PosOperateType.BookingConfirmArrivalOnly))
                {
                    return;
                }
                if (!await RightVerifyPower(PosOperateType.BookingConfirmOpenTable))
                {
                    return;
                }

                await UIHelper.BookOpenTable(AlertDialog, orderId);
                // The list reloads afterwards and the dialog stays open, unlike
                // OnArrivalAndOpenTable, which closes it.
                await RefreshData();
            });

        }

    }
}
